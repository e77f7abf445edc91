/*
 * Declares an edit wizard view that exposes a finish button, a device item, a dialog box and
 * themes, and can add child views at coordinates.
 */
namespace FENTETRO.Nevo.Views.Interfaces
{
	using com.fentetro.nevo.render;

	using FENTETRO.Nevo.Controls;

	public interface IEditWizardView : IView
	{
		Button BtnFinish { get; }

		DeviceItem DeviceItem { get; set; }

		DialogBox DialogBox { get; }

		ThemeManager Themes { get; }

		IView Add(int x, int y, IView d);

		void ShowPopup(PopupDelegate callback);
	}
}
