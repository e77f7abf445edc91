/*
 * Receives each debug log line as plain text, without the file timestamp.
 */
namespace FENTETRO.NevoCommon.Interfaces
{
	public interface IDebugger
	{
		void WriteLine(string text);  
	}
}
