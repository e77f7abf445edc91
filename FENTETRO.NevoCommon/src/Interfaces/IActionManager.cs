/*
 * Defines fire-and-forget IR commands: send, send as macro, and stop, with no result returned.
 */
namespace FENTETRO.NevoCommon.Interfaces
{
    public interface IActionManager
    {
        void SendIR(string codeset, int keyId, int duration);
        void SendIRMacro(string codeset, int keyId);
        void StopIR();
    }
}
