/*
 * Keeps the main app view's transient UI state alive when one view is swapped for another, such as
 * between orientations. Event handlers on the current view record selected indices, which
 * sub-panels are open and any unsaved room-dialog edits into private fields. SwitchView moves
 * event subscriptions from the old view to the new one and replays the parts of that state it can
 * before handing over to the base class. RestoreOpenedDialogs then reopens dialogs and popups on
 * CurrentView from the same fields, so it depends on the switch having completed first.
 */
using System;
using System.Linq;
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
using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;

namespace FENTETRO.Nevo.Controllers
{
    public class NevoSmartAppViewController: ControlBase<INevoSmartAppView> 
    {
        private readonly Config.Configuration _config;
        /// <summary>
        /// -1 means no mini remote page has been selected yet; SwitchView only reselects a page
        /// once this is 0 or more.
        /// </summary>
        private int _miniRemoteSelectedPageIndex = -1;
        /// <summary>
        /// -1 means no device list entry is selected; both SwitchView and
        /// OnSettingsDialogBeforeSaveChanges skip their device reselection while it stays at -1.
        /// </summary>
        private int _selectedDeviceListIndex = -1;
        private bool _aboutWindowVisible;
        private bool _devicesCountExceedWarningDialog;
        private bool _keyEditOverlayVisible;
        private bool _powerInputPopupVisible;
        /// <summary>
        /// The chosen icon and typed name are kept together with flags saying whether the user
        /// actually touched them, so RestoreOpenedDialogs can prefer these unsaved edits over the
        /// room's stored values.
        /// </summary>
        private NevoTheme.DeviceIcons _roomDialogImage;
        private string _roomDialogName;
        private Room _roomDialogRoom;
        private bool _roomDialogVisible;
        private bool _roomImageWasSelected;
        private bool _roomNameWasChanged;
        private bool _settingsDialogVisible;
        private bool _setupWizardVisible;
        private bool _shortcutListVisible;
        private bool _shortcutWizardVisible;
        private bool _programguideWizardVisible;

        public NevoSmartAppViewController( Config.Configuration config)
        {
            _config = config;
        }

        public bool IsShortcutWizardvisible
        {
            get { return _shortcutWizardVisible; }
        }

        public bool IsWizardvisible { get { return _setupWizardVisible; } }

        public bool ShortcutListVisible
        {
            get { return _shortcutListVisible; }
            set { _shortcutListVisible = value; }
        }

        private void OnDeviceListIndexSelected(int i)
        {
            _selectedDeviceListIndex = i;
        }

        private void OnMiniRemoteIndexSelected(int i)
        {
            _miniRemoteSelectedPageIndex = i;
        }

        private void OnRoomEditDialogImageSelected(NevoTheme.DeviceIcons selectedImage)
        {
            _roomImageWasSelected = true;
            _roomDialogImage = selectedImage;
        }

        private void OnRoomEditDialogNameChanged(string text)
        {
            _roomNameWasChanged = true;
            _roomDialogName = text;
        }

        private void OnSettingsDialogBeforeSaveChanges()
        {
            Debug.DebugWriteLine(string.Format("{0}.OnSettingsDialogBeforeSaveChanges():", GetType()));

            // Only a change of region matters here, and only while the setup device view is
            // showing: the setup wizard is closed and the earlier device list selection is
            // replayed. For example, if the stored region differs from the selected one and index
            // 2 was selected, the wizard is hidden and DeviceListIndexSelected(2) is called.
            Regions curRegion = _config.Region;
            Regions selectedRegion  = CurrentView.SettingsDialog.CurrentView.GetPage<RegionLanguageSettingsPage>().SelectedRegion;

            Debug.DebugWriteLine("Current region config settings is: " + curRegion);
            Debug.DebugWriteLine("Selected region on account settings page is: " + selectedRegion);

            if (curRegion != selectedRegion)
            {
                if (CurrentView.SetupDeviceView.CurrentView.Visible)
                {
                    CurrentView.ShowHideSetupWizard(false);
                    if (_selectedDeviceListIndex > -1)
                    {
                        CurrentView.DeviceList.DeviceListIndexSelected(_selectedDeviceListIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Each check is a separate if rather than else-if, so a sender matching more than one type
        /// updates every matching flag; senders of any other type change nothing.
        /// </summary>
        private void OnSubControlVisibilityChanged(Drawable sender, bool visible)
        {
            if (sender is ISetupWizardView)
                _setupWizardVisible = visible;

            if (sender is IShortcutListView)
                _shortcutListVisible = visible;

            if (sender is IShortcutWizardView)
                _shortcutWizardVisible = visible;

            if (sender is FENTETRO.Nevo.Controls.PowerInputPanel.PowerInputPopup)
                _powerInputPopupVisible = visible;

            //shared dialogs
            if (sender is AboutWindow)
                _aboutWindowVisible = visible;

            if (sender is RoomEditDialog)
            {
                _roomDialogVisible = visible;
                var roomEditDialog = sender as RoomEditDialog;
                _roomDialogRoom = roomEditDialog.Room;
                // Clearing the edit flags on hide means a dialog reopened later shows the room's
                // own name and icon rather than edits from an earlier session.
                if (!visible)
                {
                    _roomNameWasChanged = false;
                    _roomImageWasSelected = false;
                }
            }

            if (sender is SettingsDialog)
                _settingsDialogVisible = visible;

            if (sender is WarningPopupDialog)
                _devicesCountExceedWarningDialog = visible;

            if (sender is KeyEditOverlay)
                _keyEditOverlayVisible = visible;

            if (sender is IProgramGuideWizardView)
                _programguideWizardVisible = visible;
        }

        protected override void SwitchView(INevoSmartAppView oldView, INevoSmartAppView newView)
        {
            // The old view's handlers are removed first so the outgoing view no longer writes into
            // this controller's state.
            if (oldView != null)
            {
                if(oldView.DeviceList != null)
                    oldView.DeviceList.IndexSelected -= OnDeviceListIndexSelected;

                if (oldView.DeviceDrawer != null)
                {
                    oldView.DeviceDrawer.MiniRemote.IndexSelected -= OnMiniRemoteIndexSelected;
                }
                oldView.SubControlVisibilityChanged -= OnSubControlVisibilityChanged;
                oldView.RoomEditDialog.TextChanged -= OnRoomEditDialogNameChanged;
                oldView.RoomEditDialog.IconSelected -= OnRoomEditDialogImageSelected;
                oldView.SettingsDialog.CurrentView.OnBeforeSaveChanges -= OnSettingsDialogBeforeSaveChanges;

                // The selected tab is carried over only while the shortcut list is open and a tab
                // is actually selected; otherwise the new view keeps its own tab.
                if (oldView.TabControl.SelectedTabIndex != NevoTabControl.TabIndex.None && 
                    _shortcutListVisible)
                {
                    newView.TabControl.SelectedTabIndex = oldView.TabControl.SelectedTabIndex;
                }

                // This loop only logs each button group's mode; no state is moved.
                foreach (ButtonGroup group in oldView.ControlPanel.CurrentView.ButtonGroups)
                {
                    Debug.DebugWriteLine("Control panel button group mode is: " + group.Mode);
                }
            }

            if(newView.DeviceList != null)
            {
                // Removing before adding leaves exactly one subscription even if this view was
                // attached before, so the handler never fires twice.
                newView.DeviceList.IndexSelected -= OnDeviceListIndexSelected;
                newView.DeviceList.IndexSelected += OnDeviceListIndexSelected;
            }

            if (newView.DeviceDrawer != null)
            {
                newView.DeviceDrawer.MiniRemote.IndexSelected -= OnMiniRemoteIndexSelected;
                newView.DeviceDrawer.MiniRemote.IndexSelected += OnMiniRemoteIndexSelected;

                //if miniremote panel was opened, restore last selected device state
                if(!_setupWizardVisible && 
                   !_shortcutWizardVisible && 
                    _miniRemoteSelectedPageIndex > -1 && 
                    _selectedDeviceListIndex > -1 &&
                    newView.DeviceList != null &&
                    !string.IsNullOrWhiteSpace(newView.DeviceList.Devices[_selectedDeviceListIndex].CodeSet))
                {
                    // The mini remote page is restored only when neither wizard is open, a page
                    // and a device were both selected earlier, and that device still has a
                    // non-blank code set; for example, page 1 with device 3 holding a code set
                    // reopens page 1.
                    newView.DeviceDrawer.MiniRemote.SelectPage(_miniRemoteSelectedPageIndex);
                }
            }

            if (newView.Location.Rooms != null)
            {
                // The setup wizard stays open only if it was open and the location has at least
                // one room; a null room list always closes it.
                _setupWizardVisible = newView.Location.Rooms.Any() && _setupWizardVisible;
            }
            else
            {
                _setupWizardVisible = false;
            }

            if (_setupWizardVisible)
            {
                Room activeRoom = AppSettings.Instance.GetDefaultRoom(newView.Configuration);
                Device activeDevice = null;

                if(activeRoom != null)
                    activeDevice = AppSettings.Instance.GetDefaultDevice(
                        newView.Configuration,
                        activeRoom.RegistrationNumber);
                 
                newView.ShowHideSetupWizard(_setupWizardVisible);
            }
            else
            {
                // Without the setup wizard, the current room's default device is refreshed from
                // app settings for the new view's configuration.
                if(newView.Room != null)
                     newView.Room.DefaultDevice = AppSettings.Instance.GetDefaultDevice(
                        newView.Configuration,
                        newView.Room.RegistrationNumber);
            }

            if (_shortcutListVisible)
            {
                try
                {
                    // The ghosted shortcut is reselected only if a shortcut was selected in the
                    // old list and the new view's shortcut wizard is past its landing step; any
                    // exception is logged and the switch carries on.
                    if (oldView.ShortcutList.SelectedIndex >= 0 && 
                        newView.SetupShortcutView.CurrentViewState.Step != 
                        FENTETRO.Nevo.Abstract.View.ShortcutWizardStep.Landing)
                    {
                        newView.ShortcutList.SelectGhostedShortcut(oldView.ShortcutList.SelectedIndex);
                    }
                }catch(Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }

            // This block also runs when no wizard flag is set but the new view's shortcut wizard
            // is at the recording step, so a recording still in progress resumes on the tab
            // control.
            if (_shortcutWizardVisible ||
                newView.SetupShortcutView.CurrentViewState.Step == FENTETRO.Nevo.Abstract.View.ShortcutWizardStep.Recording)
            {
                if (_shortcutWizardVisible)
                {
                    newView.ShowHideShortcutWizard(true);
                }

                try
                {
                    newView.SetupShortcutView.UpdateView();

                    if (newView.SetupShortcutView.CurrentEditShortcut != null &&
                        newView.SetupShortcutView.CurrentEditShortcut.HasCommands)
                    {
                        newView.ShortcutList.FindShortcutIndex(newView.SetupShortcutView.CurrentShortcut);
                    }

                    if (MasterControl.Instance.IsShortcutRecordingInProgress)
                    {
                        newView.TabControl.StartRecordingShortcut();
                    }
                } catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }

            if (_programguideWizardVisible)
            {          
                // This uses newView, because CurrentView still refers to the old view until
                // the view setter assigns the new view after SwitchView returns.
                newView.ResumeProgramSetupGuide();
            }
       


            //reconnect visibility changed events
            newView.SubControlVisibilityChanged -= OnSubControlVisibilityChanged;
            newView.SubControlVisibilityChanged += OnSubControlVisibilityChanged;
            
            //shared dialogs
            newView.RoomEditDialog.IconSelected -= OnRoomEditDialogImageSelected;
            newView.RoomEditDialog.IconSelected += OnRoomEditDialogImageSelected;

            newView.RoomEditDialog.TextChanged -= OnRoomEditDialogNameChanged;
            newView.RoomEditDialog.TextChanged += OnRoomEditDialogNameChanged;

            newView.SettingsDialog.CurrentView.OnBeforeSaveChanges -= OnSettingsDialogBeforeSaveChanges;
            newView.SettingsDialog.CurrentView.OnBeforeSaveChanges += OnSettingsDialogBeforeSaveChanges;

            base.SwitchView(oldView, newView);
        }

        /// <summary>
        /// Reopens each dialog whose flag was set by OnSubControlVisibilityChanged.
        /// </summary>
        public void RestoreOpenedDialogs()
        {
            if (_powerInputPopupVisible)
            {
                CurrentView.OnDeviceDrawerPowerInputButtonClicked();
            }

            if (_aboutWindowVisible)
            {
                CurrentView.ShowAboutDialog();
            }

            if (_roomDialogVisible)
            {
                // The saved room is assigned first. The icon and name then come from the user's
                // unsaved edits when their flags are set, otherwise from the room itself; a null
                // room with no edits leaves both untouched.
                CurrentView.RoomEditDialog.Room = _roomDialogRoom;

                if (_roomImageWasSelected)
                {
                    CurrentView.RoomEditDialog.SetImage(_roomDialogImage);
                }
                else if (_roomDialogRoom != null && !string.IsNullOrEmpty(_roomDialogRoom.Icon))
                {
                    CurrentView.RoomEditDialog.SetImage(
                        CurrentView.Theme.GetRoomEnumIcon(_roomDialogRoom.Icon));
                }

                if (_roomNameWasChanged)
                {
                    CurrentView.RoomEditDialog.SetRoomName(_roomDialogName);
                }
                else if(_roomDialogRoom != null)
                {
                    CurrentView.RoomEditDialog.SetRoomName(_roomDialogRoom.Label);
                }
              
                CurrentView.DoRoomEdit(CurrentView.RoomEditDialog.Room, false);
            }

            if (_settingsDialogVisible)
            {
                // The settings dialog and the device-count warning are both reopened through
                // OnMenuIndexSelected, with index 1 and index 0 respectively.
                CurrentView.OnMenuIndexSelected(1);
            }

            if (_devicesCountExceedWarningDialog)
            {
                CurrentView.OnMenuIndexSelected(0); 
            }

            if (_keyEditOverlayVisible)
            {
                CurrentView.OnControlPanelKeyEdit();
            }

            // Nested views keep their own open-dialog state and restore it themselves.
            CurrentView.SetupDeviceView.RestoreOpenedDialogs();
            CurrentView.SettingsDialog.RestoreOpenedDialogs();
            CurrentView.ControlPanel.RestoreOpenedDialogs();

            // While a shortcut is still executing, its run dialog is shown again as a popup on the
            // current view.
            if(RunShortcutManager.Singleton.IsExecuting)
            {
                ((NevoSmartAppViewBase)CurrentView).ShowPopup(RunShortcutDialog.Singleton, null);
                RunShortcutDialog.Singleton.Show();
            }


            // The tab stored in app settings overrides any tab set during SwitchView; the channel
            // guide filter is restored only when that tab is the channel guide.
            if (AppSettings.Instance.CurrentSelectedTab != NevoTabControl.TabIndex.None)
            {
                CurrentView.TabControl.SelectedTabIndex = AppSettings.Instance.CurrentSelectedTab;

                if (CurrentView.TabControl.SelectedTabIndex == NevoTabControl.TabIndex.ChannelGuide)
                {
                    CurrentView.TabControl.ChannelGuideFilter = AppSettings.Instance.CurrentSelectedChanFilter;
                }
               
            } 
        }
    }
}
