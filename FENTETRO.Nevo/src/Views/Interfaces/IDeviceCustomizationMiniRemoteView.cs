/*
 * Declares two Close overloads, one taking an int and one taking no arguments.
 */
namespace FENTETRO.Nevo.Views.Interfaces
{
	public interface IDeviceCustomizationMiniRemoteView
	{
		void Close(int i);
		void Close();
	}
}
