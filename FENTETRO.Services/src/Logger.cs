/*
 * DebugWriteLine discards its message; WriteLine forwards it to the shared diagnostic Debug
 * writer.
 */
namespace FENTETRO.Services
{
    internal class Logger
    {
        public static void DebugWriteLine(string message)
        {
        }

        public static void WriteLine(string message)
        {
            FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(message);
        }
    }
}
