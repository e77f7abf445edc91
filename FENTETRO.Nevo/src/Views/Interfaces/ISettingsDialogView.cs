using com.fentetro.nevo.render;

using FENTETRO.Nevo.Abstract;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls.Settings;

namespace FENTETRO.Nevo.Views.Interfaces
{
    /// <summary>
    /// Settings dialog made of indexed pages.
    /// </summary>
    public interface ISettingsDialogView
        : IView
    {
        event SettingsDialog.DialogVisibilityChangedEventHandler DialogVisibilityChanged;

        /// <summary>
        /// Raised before changes are saved, so handlers can push pending values first.
        /// </summary>
        event EmptyDelegate OnBeforeSaveChanges;

        /// <summary>
        /// Event signaled when the selected item in the options list has changed.
        /// Sender argument is FENTETRO.Nevo.Views.Interfaces.ISettingsDialogView.
        /// Event Data is the new selected index.
        /// </summary>
        event IntDelegate SettingsOptionIndexSelected;

        /// <summary>
        /// Finds a page by its type; GetSettingsPage finds one by index.
        /// </summary>
        T GetPage<T>() where T : SettingsPageBase;

        SettingsPageBase GetSettingsPage(int index);

        void OnOptionsIndexSelected(int i);
    }
}
