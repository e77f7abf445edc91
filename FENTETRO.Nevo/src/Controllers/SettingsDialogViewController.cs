/*
 * Keeps the settings dialog on the same option page when its view is swapped. The selected option
 * index is recorded from the current view's event; SwitchView then selects that option on the new
 * view and copies the old page's state into the new page.
 */
using com.fentetro.nevo.render;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services;
using FENTETRO.Nevo.Abstract;
using FENTETRO.Nevo.Actions;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.KeyEdit;
using static FENTETRO.Nevo.Controls.NevoTheme;
using FENTETRO.Nevo.Controls.Settings;
using FENTETRO.Nevo.Views;
using FENTETRO.Nevo.Views.Interfaces;
using FENTETRO.Nevo.Views.Landscape;

namespace FENTETRO.Nevo.Controllers
{
    public class SettingsDialogViewController : ControlBase<ISettingsDialogView> 
    {
        /// <summary>
        /// -1 means no option has been chosen, so SwitchView restores nothing.
        /// </summary>
        private int _settingsOptionSelectedIndex = -1;

        private void OnResetSettingsPageDialogVisibilityChanged(Popup sender, bool visible)
        {
        }

        private void OnSettingsOptionIndexSelected(int i)
        {
            _settingsOptionSelectedIndex = i;
        }

        protected override void SwitchView(ISettingsDialogView oldView, ISettingsDialogView newView)
        {
            if (oldView != null)
            {
              
                oldView.SettingsOptionIndexSelected -= OnSettingsOptionIndexSelected;
                oldView.DialogVisibilityChanged -= OnResetSettingsPageDialogVisibilityChanged;

                if (_settingsOptionSelectedIndex > -1)
                {
                    // The option is selected before RestoreFromPage runs, and if the new view
                    // returns no page for that index the copy is skipped.
                    newView.OnOptionsIndexSelected(_settingsOptionSelectedIndex);

                    SettingsPageBase newPage = newView.GetSettingsPage(_settingsOptionSelectedIndex);
                    if (newPage != null)
                    {
                        newPage.RestoreFromPage(oldView.GetSettingsPage(_settingsOptionSelectedIndex));
                    }
                }
            }

              // Removing before adding leaves a single subscription when the same view is attached
              // again.
              newView.SettingsOptionIndexSelected -= OnSettingsOptionIndexSelected;
              newView.SettingsOptionIndexSelected += OnSettingsOptionIndexSelected;

              newView.DialogVisibilityChanged -= OnResetSettingsPageDialogVisibilityChanged;
              newView.DialogVisibilityChanged += OnResetSettingsPageDialogVisibilityChanged;

        }

        public void RestoreOpenedDialogs()
        {

        }

    }

}
