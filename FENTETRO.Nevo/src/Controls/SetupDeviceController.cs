/*
 * Drives a device setup wizard for a room. It holds one add-or-edit flow controller and one delete
 * flow controller. User actions from the wizard view, its code test panel and the overlay buttons
 * become context flags, after which the controller calls ProcessRequest, Rollback or a direct
 * state change. Events raised by the add-or-edit controller's context come back as panel and
 * dialog updates. Every open panel and dialog is recorded as a flag in
 * SetupDeviceControllerViewState, and UpdateViewState pushes those flags to the view, so
 * SwitchView and RestoreOpenedDialogs can rebuild the same screen later. Room must be set before
 * the flow handlers run, because its setter builds both controllers.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Abstract;
using FENTETRO.Nevo.Abstract.View;
using FENTETRO.Nevo.Actions;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controllers;
using FENTETRO.Nevo.Flow.Abstract;
using FENTETRO.Nevo.Flow.Implementation.DeviceFlow;
using FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Add;
using FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Delete;
using FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Edit;
using FENTETRO.Nevo.Helpers;
using FENTETRO.Nevo.Views.Interfaces;
using FENTETRO.Nevo.Views.ViewStates;
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.DataType;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.NevoCommon.Interfaces;
using FENTETRO.Services;
using FENTETRO.Services.Managers;

namespace FENTETRO.Nevo.Controls
{
    public class SetupDeviceController : ControlBase<ISetupWizardView>
    {
        #region properties and fields
        public CodeTestPanelController CodeTestController {
            get { return _codeTestController; }
            set { _codeTestController = value; }
        }

        /// <summary>
        /// Returns null when the base ViewState is not a SetupDeviceControllerViewState. The
        /// constructor installs one, and most members below dereference this without a null check.
        /// </summary>
        public SetupDeviceControllerViewState CurrentViewState
        {
            get { return ViewState as SetupDeviceControllerViewState; }
        }

        public SetupDeviceWizardOverlay Overlay
        {
            get { return _overlay; }
            // Each handler is removed before it is added, so assigning the same overlay again
            // leaves exactly one subscription per button. UpdateViewState reads this field without
            // a null check, so an overlay has to be set before the view is refreshed.
            set
            {
                _overlay = value;
                if (_overlay != null)
                {
                    _overlay.BtAdd.Clicked -= OnAddDeviceClicked;
                    _overlay.BtRemove.Clicked -= OnRemoveDeviceClicked;
                    _overlay.BtAdd.Clicked += OnAddDeviceClicked;
                    _overlay.BtRemove.Clicked += OnRemoveDeviceClicked;

                    // Seeds the hint from the room's current default device. Later selections
                    // update it through UpdateHint.
                    if (Room != null && Room.DefaultDevice != null)
                    {
                        _overlay.UpdateHint(string.Format(NevoResourceManager.GetString("InitSetupHintText"), 
                                                          Room.DefaultDevice.Label));
                    }
                }
            }
        }

        public Room Room
        {
            get { return _room; }
            // Assigning the room that is already set returns at once, which keeps the existing
            // controllers and their flow state. Any other value, null included, unhooks the
            // previous room, forgets the remembered device and rebuilds both controllers bound to
            // the new room.
            set
            {
                if (value == _room)
                {
                    return;
                }

                if (_room != null)
                {
                    _room.DeviceChanged -= OnDeviceListIndexSelected;
                    _room = null;
                }

                _currentDevice = null;
                _room = value;

                if (_room != null)
                {
                    // Device selection changes in the room now reach OnDeviceListIndexSelected,
                    // which retargets the controllers while the wizard is closed.
                    _room.DeviceChanged += OnDeviceListIndexSelected;
                }

                CreateControllers();
            }
        }

        /// <summary>
        /// Every character outside A-Z, a-z and 0-9 is replaced with an underscore before a brand
        /// names a setup map. For example, "A&amp;B Co" becomes "A_B_Co".
        /// </summary>
        private static readonly Regex SETUP_MAP_SAFE_NAME = new Regex("[^A-Za-z0-9]", RegexOptions.Compiled);
        /// <summary>
        /// Folder argument given to LoadSetupMap for every setup map read in ReadSetupMap.
        /// </summary>
        private static readonly string SETUP_MAP_PATH = "SetupMap";
        #endregion

        #region constructor
        /// <summary>
        /// A null configuration is rejected up front, because controller creation and the delete
        /// bookkeeping read locations, users, settings and devices from it.
        /// </summary>
        public SetupDeviceController(Configuration config)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            _config = config;
            ViewState = new SetupDeviceControllerViewState();

            // Runs on every construction and writes a static member, so the assignment is
            // process-wide and not tied to this instance.
            WiFiManager.NevoWiFiManager = NevoWiFiManager.WiFiManager;
        }
        #endregion

        #region public
        /// <summary>
        /// The target device is stored in _currentDevice only for the length of the delete request
        /// and then cleared. A later UnselectDevice therefore does not try to make the deleted
        /// device the room default again. Completion continues in OnDeleteDeviceComplete.
        /// </summary>
        public void DeleteRealDevice(Device deviceForDelete)
        {
            _currentDevice = deviceForDelete;
            _dController.Context.CurrentDevice = deviceForDelete;
            _dController.ProcessRequest();
            _currentDevice = null;
        }

        /// <summary>
        /// Lets outside code rebuild the top brand panel on the current view, exactly as if the
        /// context had raised TopBrandsRetrieved.
        /// </summary>
        public void FireTopBrandsRetrieved()
        {
            OnTopBrandsRetrieved();
        }

        /// <summary>
        /// Ensures an add controller is in place, replacing an edit controller if there is one. It
        /// then clears the context device, so OnTypesRetrieved takes its new-device branch and
        /// shows the type list.
        /// </summary>
        public void InitControllerForAddDeviceFromMenu()
        {
            InitAddDeviceController();
            _aController.Context.CurrentDevice = null;
            _aController.ProcessRequest();
        }

        /// <summary>
        /// True only while the wizard view itself is showing. This is the same condition
        /// UpdateViewState uses for view.Visible, in which case the overlay buttons are hidden.
        /// </summary>
        public bool IsInSetup()
        {
            return CurrentViewState != null && 
                   CurrentViewState.IsViewVisible && 
                   !CurrentViewState.IsSetupButtonsVisible;
        }

        /// <summary>
        /// Jumps straight into remote customization for an existing device. It switches to the edit
        /// controller, copies the device into the context and sets CustomizeRemoteState directly,
        /// skipping the type, brand and code test states. The panel opens only if the device has a
        /// non-empty code set, because ShowDeviceCustomizationPanel checks Codeset.
        /// </summary>
        public void OnDeviceLabelEditOrRemoteCustomizationSelected(Device device, bool isOpenCustomizationPanel)
        {
            InitEditDeviceController();
            InitControllerContextBeforeEditDevice(device);
            _aController.Context.SetState(new CustomizeRemoteState());
            CurrentViewState.IsDeviceTypeVisible = false;
            CurrentViewState.IsSetupButtonsVisible = false;
            CurrentViewState.IsHideBackButton = true;
            // Stored before the panel is built, so ShowDeviceCustomizationPanel carries the
            // requested drawer state through its UpdateViewState call.
            CurrentViewState.IsOpenCustomizationRemoteDrawer = isOpenCustomizationPanel;

            OnCodeSetupComplete();
        }

        /// <summary>
        /// Handler for the room's DeviceChanged event. Only Selection changes are acted on. A
        /// device is remembered in _currentDevice only when it has a non-empty code set, so closing
        /// the wizard can reselect it.
        /// </summary>
        public void OnDeviceListIndexSelected(Configuration.ChangeType change, Device device)
        {
            if (change == Configuration.ChangeType.Selection)
            {
                if ((device != null) && !string.IsNullOrEmpty(device.CodeSet))
                {
                    _currentDevice = device;
                }

                // While the wizard is closed, both controllers are re-initialized and pointed at
                // the selected device, so the overlay's Add and Remove buttons act on it. While
                // the wizard is open, the running flow's context is left untouched.
                if (!CurrentViewState.IsViewVisible)
                {
                    Debug.DebugWriteLine("Selected device type: " + (device == null 
                                            ? "null" 
                                            : device.DeviceType));

                    InitAddDeviceController();
                    InitDeleteDeviceController();
                    _aController.Context.CurrentDevice = device;
                    _dController.Context.CurrentDevice = device;

                    // A null selection does not overwrite the fallback that UnselectDevice uses.
                    if (device != null)
                    {
                        _lastSelectedDevice = device;
                    }
                }

                if (CurrentView != null)
                {
                    UpdateHint(device);
                }
            }
        }

        /// <summary>
        /// Starts the edit flow. With a null device nothing is copied, so the context keeps
        /// whatever Init left in it. OnBrandSelected also calls this on the first "brand not
        /// listed" choice, passing the context's current device.
        /// </summary>
        public void OnEditDeviceSelected(Device device)
        {
            InitEditDeviceController();
            _currentDevice = device;
            _lastSelectedDevice = device;

            if (device != null)
            {
                InitControllerContextBeforeEditDevice(device);
            }

            _aController.ProcessRequest();
        }

        /// <summary>
        /// Keeps only ASCII letters, digits, spaces and hyphens. For example, "KDL-40 (EX)/B"
        /// becomes "KDL-40 EXB". Regex.Replace throws ArgumentNullException for a null input.
        /// OnModelNumberEntered only passes non-empty text.
        /// </summary>
        public static string RemoveSpecialCharacters(string input) 
        {
            var rgx = new Regex("[^a-zA-Z0-9 -]", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

            return rgx.Replace(input, string.Empty);
        }

        /// <summary>
        /// Returns the "brand not listed" handling in OnBrandSelected to its first-click behaviour,
        /// which reopens the edit flow instead of sending feedback.
        /// </summary>
        public void ResetBrandNotListedCount()
        {
            _brandNotListedCount = 0;
        }

        /// <summary>
        /// Reopens any dialog the view state still marks as visible, typically on a fresh view. If
        /// both the code and the model flags are set, the model dialog opens second and its saved
        /// text is the one restored. Restoring text is skipped when the saved text is null, empty
        /// or whitespace only.
        /// </summary>
        public void RestoreOpenedDialogs()
        {
            string searchText = null;

            if (CurrentViewState.IsCodeSearchDialogVisible)
            {
                ShowCodeSearchDialog();
                searchText = CurrentViewState.CodeSearchText;
            }
            if (CurrentViewState.IsModelSearchDialogVisible)
            {
                ShowModelSearchDialog();
                searchText = CurrentViewState.ModelSearchText;
            }
            if (CurrentViewState.IsNoCodesFoundDialogBoxVisible)
            {
                OnNoCodesFound();
            }
            // The saved text is put back into the shared DialogBox and validated again, so the
            // dialog's input check reflects the restored input.
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                CurrentView.DialogBox.SetText(searchText);
                CurrentView.DialogBox.ValidateInputValue();
            }
        }

        /// <summary>
        /// A null device clears the hint to an empty string. Without an overlay the call does
        /// nothing.
        /// </summary>
        public void UpdateHint(Device device)
        {
            if (_overlay != null)
            {
                if (device != null)
                {
                    _overlay.UpdateHint(string.Format(NevoResourceManager.GetString("InitSetupHintText"), 
                                                                                device.Label));
                }
                else
                {
                    _overlay.UpdateHint(string.Empty);
                }
            }
        }

        /// <summary>
        /// Applies every view state flag to the view. The wizard view and the overlay are shown in
        /// opposite cases of IsSetupButtonsVisible. The wizard view also needs IsViewVisible.
        /// </summary>
        public override void UpdateViewState(ISetupWizardView view)
        {
            base.UpdateViewState(view);

            view.Visible = !CurrentViewState.IsSetupButtonsVisible && ViewState.IsViewVisible;
            view.CodeTestPanel.Visible = CurrentViewState.IsCodeTestPanelVisible;
            _overlay.Visible = CurrentViewState.IsSetupButtonsVisible;

            view.DeviceTopBrandPanel.Visible = CurrentViewState.IsBrandPanelVisible;
            view.DeviceTypePanel.Visible = CurrentViewState.IsDeviceTypeVisible;
            view.DeviceCustomizationPanel.Visible = CurrentViewState.IsCustomizationPanelVisible;
            view.DeviceFullTypePanel.Visible = CurrentViewState.IsOtherTypesDialogVisible;
            view.DeviceFullBrandPanel.Visible = CurrentViewState.IsOtherBrandsDialogVisible;

            view.BackButtonVisible = !CurrentViewState.IsHideBackButton;

            // Unless a code search, model search or no-codes dialog is flagged, the shared
            // DialogBox is closed with PopupResult.Invalid. Handlers that mean to show one of
            // these dialogs therefore set its flag before calling this method.
            if (!CurrentViewState.IsCodeSearchDialogVisible && 
                !CurrentViewState.IsModelSearchDialogVisible && 
                !CurrentViewState.IsNoCodesFoundDialogBoxVisible)
            {
                view.DialogBox.Close(PopupResult.Invalid);
            }
        }
        #endregion

        #region events
        /// <summary>
        /// Raised by OnAddDeviceClicked before the add request is processed.
        /// </summary>
        public event EmptyDelegate AddGhostedDeviceClicked;
        #endregion

        #region private
        /// <summary>
        /// Holds either an AddDeviceController or an EditDeviceController. The context events are
        /// subscribed on whichever instance is held at the time, and they are moved whenever the
        /// instance is replaced.
        /// </summary>
        private AddDeviceController _aController;
        /// <summary>
        /// Counts "brand not listed" choices since the last reset. At zero the choice reopens the
        /// edit flow. At one it sends feedback and goes back to zero.
        /// </summary>
        private int _brandNotListedCount = 0;
        private Configuration _config;
        /// <summary>
        /// The device that UnselectDevice makes the room default when the wizard closes. When it is
        /// null, UnselectDevice falls back to other devices in the room.
        /// </summary>
        private Device _currentDevice;
        private DeleteDeviceController _dController;
        private SetupDeviceWizardOverlay _overlay;
        private Room _room;
        /// <summary>
        /// Fallback for UnselectDevice, used only if this device is still one of the room's
        /// devices.
        /// </summary>
        private Device _lastSelectedDevice;

        protected CodeTestPanelController _codeTestController;

        /// <summary>
        /// A stored home screen widget value of -1 means no widget device. If the stored id no
        /// longer resolves to a device, for example because the device with id 7 was just deleted,
        /// the setting is reset to -1.
        /// </summary>
        private void UpdateWidgetSettingsAfterDeleteDevice()
        {
            var deviceOnHomeScreen = AppSettings.Instance.HomeScreenWidget;
            if (deviceOnHomeScreen != -1)
            {
                var device_ = _config.FindDevice(deviceOnHomeScreen);
                if (device_ == null)
                {
                    AppSettings.Instance.HomeScreenWidget = -1;
                }
            }
        }

        /// <summary>
        /// Only the US and Canadian channel guide regions map to a code database region. Every
        /// other region yields null, and OnSettingsChanged then leaves the database region
        /// unchanged.
        /// </summary>
        private Nullable<RegionCode> ConvertRegion(Regions region)
        {
            switch (region)
            {
                case Regions.ChannelGuideUs:
                    return RegionCode.Us;
                case Regions.ChannelGuideCa:
                    return RegionCode.Canada;
            }
            return null;
        }

        /// <summary>
        /// Handlers are removed from the old add controller's context first, so a discarded
        /// controller can no longer drive this wizard. Both controllers use the first location and
        /// the first user of the configuration, so each list needs at least one entry.
        /// </summary>
        private void CreateControllers()
        {
            UnsubscribeControllerEvents();
            _aController = new AddDeviceController(SetupManager.Singleton, 
                                                   BlasterManager.Singleton, 
                                                   DeviceManager.Singleton,
												   NevoActionManager.Singleton,
                                                   _config.AllLocations[0], 
                                                   _config.AllUsers[0], 
                                                   _room,
                                                   _config);
            SubscribeControllerEvents();
            // The code database region follows the region chosen in the settings.
            OnSettingsChanged(Configuration.ChangeType.UserSettings);

            // The delete controller shares the room and configuration but is built without the
            // action manager. Only its DeleteDeviceComplete event is observed.
            _dController = new DeleteDeviceController(SetupManager.Singleton, 
                                                      BlasterManager.Singleton, 
                                                      DeviceManager.Singleton,
                                                      _config.AllLocations[0], 
                                                      _config.AllUsers[0], 
                                                      _room,
                                                      _config);
            _dController.Context.DeleteDeviceComplete += OnDeleteDeviceComplete;
        }

        /// <summary>
        /// Builds a label from the brand and the device label looked up for the first character of
        /// Codeset. It needs a non-empty Codeset and a non-null Brand. For example, brand "Acme"
        /// with label "TV" gives "Acme TV", while brand "Acme TV" already ends in "TV" and is
        /// returned unchanged.
        /// </summary>
        private string GetDefaultDeviceLabel(DeviceContext ctx)
        {
            string brandName = ctx.Brand;
            string deviceLabel = NevoResourceManager.GetDeviceLabel(ctx.Codeset[0]);

            // brandname already contains device type
            if (brandName.Split(' ').LastOrDefault() == deviceLabel)
            {
                return brandName;
            }

            return string.Format("{0} {1}", brandName, deviceLabel);
        }

        /// <summary>
        /// Does nothing when canHide is false or no view is attached. Otherwise it clears every
        /// panel flag, marks the wizard invisible and pushes the result to the view.
        /// </summary>
        private void HideView(bool canHide)
        {
            var view = CurrentView;
            if (view != null && canHide)
            {
                CurrentViewState.HideAllViews();
                CurrentViewState.IsViewVisible = false;
                UpdateViewState(view);
            }
        }

        /// <summary>
        /// The check compares exact types, so an EditDeviceController in the field is replaced by a
        /// new AddDeviceController, and the context event subscriptions move with it. Init runs on
        /// every call, whether or not the controller was replaced.
        /// </summary>
        private void InitAddDeviceController()
        {
            if (_aController.GetType() != typeof(AddDeviceController))
            {
                UnsubscribeControllerEvents();
                _aController = new AddDeviceController(SetupManager.Singleton, 
                                                      BlasterManager.Singleton, 
                                                      DeviceManager.Singleton,
													  NevoActionManager.Singleton,
                                                      _config.AllLocations[0], 
                                                      _config.AllUsers[0], 
                                                      _room,
                                                      _config);
                SubscribeControllerEvents();
            }

            if (_aController != null)
            {
                _aController.Init();
            }
        }

        /// <summary>
        /// Copies the device's code set, naming, icon and theme choices into the context, so the
        /// edit flow starts from the device's current settings. The device must be non-null.
        /// </summary>
        private void InitControllerContextBeforeEditDevice(Device device)
        {
            _aController.Context.CurrentDevice = device;
            _aController.Context.Codeset = device.CodeSet;
            _aController.Context.Label = device.Label;
            _aController.Context.Brand = device.Brand;
            _aController.Context.Name = device.Name;
            _aController.Context.Icon = device.Icon;
            _aController.Context.ButtonThemeId = device.ButtonThemeID;
            _aController.Context.MiniRemoteShapeId = device.RemoteShapeID;
            _aController.Context.MiniRemoteThemeId = device.RemoteThemeID;
        }

        /// <summary>
        /// Called before a selection retargets the delete controller and after each completed
        /// delete, so the next delete starts fresh.
        /// </summary>
        private void InitDeleteDeviceController()
        {
            if (_dController != null)
            {
                _dController.Init();
            }
        }

        /// <summary>
        /// Mirrors InitAddDeviceController. An add controller in the field is replaced by an
        /// EditDeviceController, subscriptions are moved, and Init runs each time.
        /// </summary>
        private void InitEditDeviceController()
        {
            if (_aController.GetType() != typeof(EditDeviceController))
            {
                UnsubscribeControllerEvents();
                _aController = new EditDeviceController(SetupManager.Singleton, 
                                                      BlasterManager.Singleton, 
                                                      DeviceManager.Singleton,
													  NevoActionManager.Singleton,
                                                      _config.AllLocations[0], 
                                                      _config.AllUsers[0], 
                                                      _room,
                                                      _config);
                SubscribeControllerEvents();
            }

            if (_aController != null)
            {
                _aController.Init();
            }
        }

        /// <summary>
        /// Listeners are notified before the add request. Clearing _currentDevice makes a later
        /// close fall back to the last selected device instead of the device that was selected
        /// before.
        /// </summary>
        private void OnAddDeviceClicked(Button sender)
        {
            if (AddGhostedDeviceClicked != null)
            {
                AddGhostedDeviceClicked();
            }

            Debug.DebugWriteLine("Device letter: " + _aController.Context.TypeLetter);
            _currentDevice = null;
            _aController.ProcessRequest();
        }

        /// <summary>
        /// The search text handler is detached here and attached again the next time
        /// OnBrandsRetrieved builds the list.
        /// </summary>
        private void OnBrandSelected(Button b)
        {
            CurrentView.DeviceFullBrandPanel.TextChanged -= OnBrandsSearchDialogBoxTextChanged;
            CurrentViewState.HideAllViews();
            string selectedBrand = b.Label;

            if (selectedBrand != NevoResourceManager.GetString("NotListedBrandsOptionText"))
            {
                try
                {
                    // Single throws unless the button label matches exactly one entry in Brands.
                    // The empty catch then drops the click without advancing the flow.
                    _aController.Context.Brand = _aController.Context.Brands.Single(f => f == selectedBrand);

                    NevoSmart.ShowWaitingDialog(true);
                    // The setup map and its function limits are loaded before ProcessRequest, so
                    // the code test that follows can use them.
                    _aController.Context.SetupMap = ReadSetupMap(_aController.Context.TypeGroup, _aController.Context.Brand);
                    _aController.Context.SetupMapMaxWorkedFunctions = NevoResourceManager.GetInteger("SetupMap_MaxWorkedFunctions");
                    _aController.Context.SetupMapMaxTotalFunctions = NevoResourceManager.GetInteger("SetupMap_MaxTotalFunctions");
                    NevoSmart.ShowWaitingDialog(false);

                    _aController.ProcessRequest();
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // The first "not listed" choice restarts the edit flow for the context's device
                // instead of reporting anything.
                if (_brandNotListedCount == 0)
                {
                    OnEditDeviceSelected(_aController.Context.CurrentDevice);
                    _brandNotListedCount++;
                    return;
                }

                // The button's tag, if any, is sent as the brand in the feedback email. Without a
                // tag an empty string is sent.
                string brandTag = string.Empty;
                if (b.Tag != null)
                {
                    brandTag = b.Tag.ToString();
                }

                SendBrandNotFoundFeedbackEmail(_aController.Context.TypeName, brandTag);

                ResetBrandNotListedCount();
                // After feedback, the context device becomes the room default again. If there is
                // no context device, the first remaining device is selected instead.
                if (_aController.Context.CurrentDevice == null)
                {
                    SelectDeviceAfterDelete();
                }
                else
                {
                    SelectDevice(_aController.Context.CurrentDevice);
                }
            }
        }

        private void OnBrandsRetrieved()
        {
            OnBrandsRetrieved(CurrentView);
        }

        /// <summary>
        /// All panels are hidden and pushed first, then the full brand list is rebuilt and its flag
        /// set. The search box is cleared here; SwitchView puts the saved search text back
        /// afterwards.
        /// </summary>
        private void OnBrandsRetrieved(ISetupWizardView view)
        {
            CurrentViewState.HideAllViews();
            UpdateViewState(view);
            NevoSmart.ShowWaitingDialog(true);

            CurrentViewState.IsOtherBrandsDialogVisible = true;
            view.DeviceFullBrandPanel.ButtonClicked = OnBrandSelected;
            view.RecreateFullBrandList(_aController.Context, OnBrandSelected);
            view.DeviceFullBrandPanel.TextChanged += OnBrandsSearchDialogBoxTextChanged;
            view.DeviceFullBrandPanel.UpdateSearchBox(string.Empty);
            NevoSmart.ShowWaitingDialog(false);

            UpdateViewState(view);
        }

        /// <summary>
        /// Saves the brand search text so SwitchView can put it back after a view switch.
        /// </summary>
        private void OnBrandsSearchDialogBoxTextChanged(string text)
        {
            CurrentViewState.BrandsSearchDialogText = text;
        }

        /// <summary>
        /// Only OK starts the support email, with the type, brand and model searched for. The
        /// wizard closes in every case, through OnCloseWizard with a newly created OK button as the
        /// sender.
        /// </summary>
        private void OnCloseNotCodeWorkQuestionDialog(Popup p)
        {
            if (p.DialogResult == PopupResult.Ok)
            {
                EmailHelper.StartEmailNoCodeFound(_aController.Context.TypeName,
                                                  _aController.Context.Brand,
                                                  _aController.Context.ModelSearch);
            }

            OnCloseWizard(CurrentView.Themes.AppTheme.CreateOkButton());
        }

        /// <summary>
        /// Returns early when the wizard is already hidden, so a repeated close is a no-op.
        /// </summary>
        private void OnCloseWizard(Button sender)
        {
            if (!CurrentViewState.IsViewVisible)
            {
                return;
            }

            // An add flow that reached CodeTestCompleteState with a device keeps the default
            // brand-and-type label, and the device is no longer marked as ghosted.
            if (!(_aController is EditDeviceController) && _aController.Context.CurrentState is CodeTestCompleteState && _aController.Context.CurrentDevice != null)
            {
                _aController.Context.CurrentDevice.Label = GetDefaultDeviceLabel(_aController.Context);
                _aController.Context.CurrentDevice.IsGhostedDevice = false;
            }

            CurrentViewState.HideAllViews();
            CurrentViewState.IsHideBackButton = false;

            HideView(true);

            NevoSmart.ShowWaitingDialog(true);
            // A failure while restoring the room's selection is only logged, and the waiting
            // dialog is switched off in every case.
            try
            {
                UnselectDevice();
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
            finally
            {
                NevoSmart.ShowWaitingDialog(false);
            }
        }

        /// <summary>
        /// The dialog flag is set before UpdateViewState, so that call does not close the DialogBox
        /// that is about to open.
        /// </summary>
        private void OnCodeSearchClicked()
        {
            CurrentViewState.HideAllViews();
            CurrentViewState.IsCodeSearchDialogVisible = true;
            UpdateViewState(CurrentView);
            ShowCodeSearchDialog();
        }

        /// <summary>
        /// Callback of the no-codes information dialog. When that dialog closes, the code search
        /// dialog opens again.
        /// </summary>
        private void OnCodeSearchClicked(Popup p)
        {
            ShowCodeSearchDialog();
        }

        private void OnCodeSearchTextChanged(string text)
        {
            CurrentViewState.CodeSearchText = text;
        }

        private void OnCodeSetupComplete()
        {
            OnCodeSetupComplete(CurrentView, true);
        }

        /// <summary>
        /// Refreshes the caption, hides and resets the code test panel, then shows the
        /// customization panel. SwitchView passes false for initDeviceCustomizationPanel so the
        /// panel fields are not filled again.
        /// </summary>
        private void OnCodeSetupComplete(ISetupWizardView view, bool initDeviceCustomizationPanel)
        {
            UpdateWizardCaption(view);
            CurrentViewState.IsCodeTestPanelVisible = false;
            UpdateViewState(view);
            view.CodeTestPanel.Reset();

            ShowDeviceCustomizationPanel(view, initDeviceCustomizationPanel);
        }

        private void OnCodeTestPanelBackClicked()
        {
            CurrentViewState.IsCodeTestPanelVisible = false;
            UpdateViewState(CurrentView);
            CurrentView.CodeTestPanel.Reset();
            _aController.Rollback();
        }

        /// <summary>
        /// Saves whether the remote customization drawer is open, so the back key handler and view
        /// rebuilds can respect it.
        /// </summary>
        private void OnCustomizationRemoteStateChanged(bool isOpen)
        {
            CurrentViewState.IsOpenCustomizationRemoteDrawer = isOpen;
        }

        /// <summary>
        /// Order matters here. The delete controller is re-initialized for the next delete, a
        /// widget pointing at the deleted device is cleared, and then the first remaining device in
        /// the room is selected.
        /// </summary>
        private void OnDeleteDeviceComplete()
        {
            CurrentViewState.IsCustomizationPanelVisible = false;
            UpdateViewState(CurrentView);
            InitDeleteDeviceController();
            UpdateWidgetSettingsAfterDeleteDevice();
            SelectDeviceAfterDelete();
            // The store has dropped the device only now, after the saves its removal started.
            NevoSmart.Instance.SaveConfigurationInBackground();
        }

        /// <summary>
        /// Handles the context's Finish event. The customization panel is hidden and the configured
        /// device becomes the room default.
        /// </summary>
        private void OnDeviceConfigured()
        {
            CurrentViewState.IsCustomizationPanelVisible = false;
            UpdateViewState(CurrentView);
            SelectDevice(_aController.Context.CurrentDevice);
        }

        /// <summary>
        /// The user's edits are copied into the context before ProcessRequest, so the flow stores
        /// them. Code set and brand are not taken from the panel's device. Afterwards the wizard is
        /// hidden.
        /// </summary>
        private void OnDeviceCustomizationFinish(Device device)
        {
            _aController.Context.Label = device.Label;
            _aController.Context.Name = device.Name;
            _aController.Context.Icon = device.Icon;
            _aController.Context.ButtonThemeId = device.ButtonThemeID;
            _aController.Context.MiniRemoteShapeId = device.RemoteShapeID;
            _aController.Context.MiniRemoteThemeId = device.RemoteThemeID;

            _aController.ProcessRequest();

            CurrentViewState.IsCustomizationPanelVisible = false;
            CurrentViewState.IsViewVisible = false;
            CurrentViewState.IsHideBackButton = false;
            UpdateViewState(CurrentView);
        }

        /// <summary>
        /// Handles a choice in the full type list. The button tag holds a device letter. First
        /// throws if no known type contains that letter.
        /// </summary>
        private void OnDeviceSubtypeSelected(Button sender)
        {
            CurrentView.DeviceFullTypePanel.TextChanged -= OnOtherTypesDialogBoxTextChanged;
            CurrentViewState.HideAllViews();

            if (sender != null && sender.Tag != null)
            {
                string deviceLetter = sender.Tag.ToString();
                var deviceType = _aController.Context.Types.First(t => t.DeviceLetter.ContainsTypes(deviceLetter));
                // IsTypeDetailed is true for this subtype path and false in
                // OnDeviceTypeButtonClicked. The type name comes from the parent type and the
                // subtype name from the button label. A null sender or tag hides the panels
                // without sending a request.
                _aController.Context.IsTypeDetailed = true;
                _aController.Context.TypeLetter = deviceLetter;

                _aController.Context.TypeName = deviceType.DeviceName;
                _aController.Context.SubTypeName = sender.Label;

                Debug.DebugWriteLine("Device letter: " + _aController.Context.TypeLetter);
                _aController.ProcessRequest();
            }
        }

        /// <summary>
        /// The tag must be a NevoDeviceType or null, because the cast throws for any other type. A
        /// null tag sends the request with a null letter and name.
        /// </summary>
        private void OnDeviceTypeButtonClicked(Button sender)
        {
            CurrentViewState.HideAllViews();
            UpdateViewState(CurrentView);
            var deviceType = (NevoDeviceType)sender.Tag;

            _aController.Context.IsTypeDetailed = false;
            _aController.Context.TypeLetter = deviceType == null ? null : deviceType.DeviceLetter;
            _aController.Context.TypeName = deviceType == null ? null : deviceType.DeviceName;

            Debug.DebugWriteLine("Device letter: " + _aController.Context.TypeLetter);
            _aController.ProcessRequest();
        }

        /// <summary>
        /// The saved dialog state is cleared first, because the dialog has closed whatever the
        /// result.
        /// </summary>
        private void OnDirectCodeEntered(Popup p)
        {
            CurrentViewState.IsCodeSearchDialogVisible = false;
            CurrentViewState.CodeSearchText = string.Empty;
            CurrentView.DialogBox.TextChanged -= OnCodeSearchTextChanged;

            if (p.DialogResult == PopupResult.Ok)
            {
                string text = ((DialogBox)p).Text;
                // OK with a code marks the current test state so it is not re-initialized,
                // switches the context from model search to code search and sends the request. OK
                // with empty text shows the same popup again.
                if (!string.IsNullOrEmpty(text))
                {
                    SetNoInitialize();
                    _aController.Context.IsModelSearchSelected = false;
                    _aController.Context.IsCodeSearchSelected = true;
                    _aController.Context.CodeSearch = text;
                    _aController.ProcessRequest();
                }
                else
                {
                    CurrentView.ShowPopup(OnDirectCodeEntered);
                }
            }
            else
            {
                // When the dialog is cancelled, the code search state is removed if the flow had
                // already entered it, and the user goes back to the code test panel.
                if (_aController.Context.CurrentState is CodeSearchState)
                {
                    _aController.Context.IsCodeSearchSelected = false;
                    _aController.Context.RemoveLastState();
                }

                CurrentViewState.IsCodeTestPanelVisible = true;
                UpdateViewState(CurrentView);
            }
        }

        /// <summary>
        /// The worked and failed flags are always set as a pair with opposite values, here and in
        /// OnIrWorksClicked.
        /// </summary>
        private void OnIrDoesNotWorkClicked()
        {
            _aController.Context.IsIrWorked = false;
            _aController.Context.IsIrFailed = true;
            _aController.ProcessRequest();
        }

        private void OnIrFunctionAvailable(bool isReset)
        {
            OnIrFunctionAvailable(isReset, CurrentView);
        }

        /// <summary>
        /// The number of functions that must work comes from the setup map limit when a map was
        /// loaded, and otherwise from the manual testing limit. The panel is reset only when
        /// isReset is true. SwitchView passes false.
        /// </summary>
        private void OnIrFunctionAvailable(bool isReset, ISetupWizardView view)
        {
            CurrentViewState.HideAllViews();

            var context = _aController.Context;
            var key = context.SetupMap == null ? "ManualTesting_MaxWorkedFunctions" : "SetupMap_MaxWorkedFunctions";
            int functionsToWork = NevoResourceManager.GetInteger(key);
            
            if (isReset)
            {
                view.CodeTestPanel.Reset();
            }
            
            view.CodeTestPanel.MaxWorkedButtons = functionsToWork;
            view.CodeTestPanel.SetCurrentFunction(context);
            CurrentViewState.IsCodeTestPanelVisible = true;
            UpdateViewState(view);
        }

        /// <summary>
        /// The function id and name are not used. The context decides from its own state which
        /// function was confirmed.
        /// </summary>
        private void OnIrWorksClicked(int functionId, string functionName)
        {
            _aController.Context.IsIrWorked = true;
            _aController.Context.IsIrFailed = false;
            _aController.ProcessRequest();
        }

        /// <summary>
        /// The saved dialog state is cleared first, as in OnDirectCodeEntered.
        /// </summary>
        private void OnModelNumberEntered(Popup p)
        {
            CurrentViewState.IsModelSearchDialogVisible = false;
            CurrentViewState.ModelSearchText = string.Empty;
            CurrentView.DialogBox.TextChanged -= OnModelSearchTextChanged;

            if (p.DialogResult == PopupResult.Ok)
            {
                string text = ((DialogBox)p).Text;
                // OK with a model number clears Codeset so the flow searches by model. The text is
                // stripped by RemoveSpecialCharacters before it is stored.
                if (!string.IsNullOrEmpty(text))
                {
                    SetNoInitialize();
                    CurrentView.CodeTestPanel.Reset();
                    _aController.Context.IsModelSearchSelected = true;
                    _aController.Context.IsCodeSearchSelected = false;
                    _aController.Context.Codeset = string.Empty;
                    _aController.Context.ModelSearch = RemoveSpecialCharacters(text);
                    _aController.ProcessRequest();
                }
                else
                {
                    CurrentView.ShowPopup(OnModelNumberEntered);
                }
            }
            else
            {
                // On cancel with a code set already known, the user goes back to the code test
                // panel.
                if (!string.IsNullOrEmpty(_aController.Context.Codeset))
                {
                    CurrentViewState.IsCodeTestPanelVisible = true;
                    UpdateViewState(CurrentView);
                }
                else
                {
                    // With no code set, a new device or a device that is not ghosted restarts at
                    // the type choice with the letter cleared. A ghosted device restarts at the
                    // top brand choice with the brand cleared. Handle runs the new state
                    // immediately.
                    if (_aController.Context.CurrentDevice == null || !_aController.Context.CurrentDevice.IsGhostedDevice)
                    {
                        _aController.Context.TypeLetter = string.Empty;
                        _aController.Context.SetState(new DeviceTypeChoiceState());
                    }
                    else
                    {
                        _aController.Context.Brand = string.Empty;
                        _aController.Context.SetState(new TopBrandChoiceState());
                    }
                    _aController.Context.Handle();
                }
            }
        }

        /// <summary>
        /// The flag is set before UpdateViewState for the same reason as in OnCodeSearchClicked.
        /// </summary>
        private void OnModelSearchClicked()
        {
            CurrentViewState.HideAllViews();
            CurrentViewState.IsModelSearchDialogVisible = true;
            UpdateViewState(CurrentView);
            ShowModelSearchDialog();
        }

        private void OnModelSearchTextChanged(string text)
        {
            CurrentViewState.ModelSearchText = text;
        }

        /// <summary>
        /// Reuses the shared DialogBox as an information dialog with no input check. Removing the
        /// Closed handler before adding it keeps a single subscription. Closing the dialog leads to
        /// the code search dialog through OnCodeSearchClicked.
        /// </summary>
        private void OnNoCodesFound()
        {
            CurrentView.DialogBox.SetInformation(NevoResourceManager.GetString("Dlg_IncorrectCode_Title"), NevoResourceManager.GetString("Dlg_IncorrectCode_Message"));
            CurrentView.DialogBox.Closed -= OnNoCodesFoundDialogBoxClosed;
            CurrentView.DialogBox.Closed += OnNoCodesFoundDialogBoxClosed;
            
            SetValidationType(CodeSetDialogBox.InputTextCheckType.None);
            CurrentView.ShowPopup(OnCodeSearchClicked);

            CurrentViewState.IsNoCodesFoundDialogBoxVisible = true;
        }

        /// <summary>
        /// The handler removes itself, so it runs once for each information dialog shown.
        /// </summary>
        private void OnNoCodesFoundDialogBoxClosed(Popup p)
        {
            CurrentView.DialogBox.Closed -= OnNoCodesFoundDialogBoxClosed;
            CurrentViewState.IsNoCodesFoundDialogBoxVisible = false;
        }

        /// <summary>
        /// Shows the IR bridge warning on the app's active view and then closes the wizard.
        /// OnCloseWizard does not use its sender, so null is passed.
        /// </summary>
        private void OnNoConnection(bool isNoConnection)
        {
            NevoSmart.Instance.ActiveView.ShowIRBridgeWarningDialog(isNoConnection);
            OnCloseWizard(null);
        }

        private void OnNoCodesWorked()
        {
            CurrentViewState.IsCodeTestPanelVisible = false;
            UpdateViewState(CurrentView);
            CurrentView.CodeTestPanel.Reset();

            Debug.DebugWriteLine(string.Format("Code testing failed: {0} time(s)", _aController.Context.CodeTestFailedCount));
            // Escalates by failure count. With a count of 1 the model search is offered again.
            // With a count of 2 or more the user is asked to write to support instead.
            if (_aController.Context.CodeTestFailedCount > 1)
            {
                CurrentView.ShowQuestion(
                    NevoResourceManager.GetString("CodesNotWork"),
                    NevoResourceManager.GetString("WriteInSupportQuestion"),
                    OnCloseNotCodeWorkQuestionDialog);
            }
            else
            {
                ShowModelSearchDialog();
            }
        }

        private void OnOtherTypesDialogBoxTextChanged(string text)
        {
            CurrentViewState.OtherTypesSearchDialogText = text;
        }

        /// <summary>
        /// The delete controller's context already holds the device set by
        /// OnDeviceListIndexSelected or DeleteRealDevice.
        /// </summary>
        private void OnRemoveDeviceClicked(Button sender)
        {
            _dController.ProcessRequest();
        }

        private void OnRequestRedraw()
        {
            NevoSmart.Instance.RequestRedraw();
        }

        /// <summary>
        /// Only user settings changes are handled, and nothing happens until an add controller
        /// exists. For example, with the region set to ChannelGuideCa while the database region is
        /// Us, the database region becomes Canada.
        /// </summary>
        private void OnSettingsChanged(Configuration.ChangeType change)
        {
            if (_aController == null)
            {
                return;
            }

            if (change == Configuration.ChangeType.UserSettings)
            {
                var region = ConvertRegion(_aController.Context.Config.Region);
                if (region.HasValue && _aController.Context.Setup.DatabaseRegionCode != region.Value)
                {
                    Debug.DebugWriteLine(string.Format("Settings: Region changed: {0} -> {1}", _aController.Context.Setup.DatabaseRegionCode, region.Value));
                    _aController.Context.Setup.DatabaseRegionCode = region.Value;

                    // Only the top brand list is reloaded at once, because that is the step
                    // showing region-dependent data at the moment of the change.
                    if (_aController.Context.CurrentState is TopBrandChoiceState)
                    {
                        _aController.Reload();
                    }
                }
            }
        }

        private void OnSetupViewBackHardKeyClicked()
        {
            // Hiding is ruled out while any full list or search dialog is open, so back then only
            // closes that dialog through Rollback.
            bool canHide = !CurrentViewState.IsOtherBrandsDialogVisible &&
                           !CurrentViewState.IsCodeSearchDialogVisible &&
                           !CurrentViewState.IsModelSearchDialogVisible &&
                           !CurrentViewState.IsOtherTypesDialogVisible;

            // At the first step, the back key closes the wizard and restores the room selection
            // without a Rollback. The first step is the type choice, or the top brand choice for a
            // ghosted device whose type is already set.
            if (_aController.Context.CurrentState is DeviceTypeChoiceState || (_aController.Context.CurrentState is TopBrandChoiceState && _aController.Context.CurrentDevice != null && _aController.Context.CurrentDevice.IsGhostedDevice))
            {
                if (!CurrentViewState.IsOtherBrandsDialogVisible &&
                    !CurrentViewState.IsCodeSearchDialogVisible &&
                    !CurrentViewState.IsModelSearchDialogVisible &&
                    !CurrentViewState.IsOtherTypesDialogVisible)
                {

                    CurrentViewState.HideAllViews();
                    HideView(canHide);
                    CurrentViewState.IsHideBackButton = false;
                    UnselectDevice();

                    return;
                }
            }

            if (CurrentViewState.IsOpenCustomizationRemoteDrawer)
            {
                CurrentView.DeviceCustomizationPanel.CurrentView.CustomizationRemoteView.Close();
            }

            // Back from the code test panel resets the panel and keeps the wizard open.
            if (CurrentViewState.IsCodeTestPanelVisible)
            {
                CurrentView.CodeTestPanel.Reset();
                canHide = false;
            }

            // In remote customization, back stops after closing an open drawer. There is no hide
            // and no rollback.
            if (_aController.Context.CurrentState is CustomizeRemoteState)
            {
                return;
            }

            // The wizard also stays open when going back from the top brand list, the code test
            // state or the customization panel. In every case below, Rollback steps the flow back
            // one state.
            canHide = canHide &&
                !(_aController.Context.CurrentState is TopBrandChoiceState) &&
                !(_aController.Context.CurrentState is CodeTestStateSmart) &&
                !CurrentViewState.IsCustomizationPanelVisible;

            HideView(canHide);
            _aController.Rollback();
        }

        private void OnSubtypesRetrieved()
        {
            OnSubtypesRetrieved(CurrentView);
        }

        /// <summary>
        /// The hint text depends on the controller kind: "replace" for edit and "add" otherwise.
        /// The text handler is attached before the search box is cleared.
        /// </summary>
        private void OnSubtypesRetrieved(ISetupWizardView view)
        {
            CurrentViewState.HideAllViews();
            UpdateViewState(view);
            NevoSmart.ShowWaitingDialog(true);

            CurrentViewState.IsOtherTypesDialogVisible = true;
            view.RecreateFullTypeList(_aController.Context,
                                      OnDeviceSubtypeSelected, 
                                      _aController is EditDeviceController 
                                          ? NevoResourceManager.GetString("Txt_SetupSelectDeviceTypeReplace")
                                          : NevoResourceManager.GetString("Txt_SetupSelectDeviceTypeAdd"));
            view.DeviceFullTypePanel.TextChanged += OnOtherTypesDialogBoxTextChanged;
            view.DeviceFullTypePanel.UpdateSearchBox(string.Empty);
            NevoSmart.ShowWaitingDialog(false);

            UpdateViewState(view);
            view.CodeTestPanel.Reset();
        }

        /// <summary>
        /// Start and stop flags are always set with opposite values. The function id is set only on
        /// press, so release stops the function started last.
        /// </summary>
        private void OnTestIrPressed(int functionId)
        {
            _aController.Context.IsStartIrRequested = true;
            _aController.Context.IsStopIrRequested = false;
            _aController.Context.FunctionId = functionId;

            _aController.ProcessRequest();
        }

        private void OnTestIrReleased()
        {
            _aController.Context.IsStopIrRequested = true;
            _aController.Context.IsStartIrRequested = false;

            _aController.ProcessRequest();
        }

        /// <summary>
        /// The brand comes from the button tag. The waiting dialog is shown only for a non-empty
        /// brand. For an empty brand ReadSetupMap returns null, and code testing then uses the
        /// manual limit.
        /// </summary>
        private void OnTopBrandSelected(Button b)
        {
            CurrentViewState.HideAllViews();
            UpdateViewState(CurrentView);
            _aController.Context.Brand = (string)b.Tag;

            if (!string.IsNullOrEmpty(_aController.Context.Brand))
            {
                NevoSmart.ShowWaitingDialog(true);
            }

            _aController.Context.SetupMap = ReadSetupMap(_aController.Context.TypeGroup, _aController.Context.Brand);
            _aController.Context.SetupMapMaxWorkedFunctions = NevoResourceManager.GetInteger("SetupMap_MaxWorkedFunctions");
            _aController.Context.SetupMapMaxTotalFunctions = NevoResourceManager.GetInteger("SetupMap_MaxTotalFunctions");

            if (!string.IsNullOrEmpty(_aController.Context.Brand))
            {
                NevoSmart.ShowWaitingDialog(false);
            }

            _aController.ProcessRequest();
        }

        private void OnTopBrandsRetrieved()
        {
            OnTopBrandsRetrieved(CurrentView);
        }

        /// <summary>
        /// Updates the caption, clears all panels, rebuilds the top brand list and then shows only
        /// the brand panel.
        /// </summary>
        private void OnTopBrandsRetrieved(ISetupWizardView view)
        {
            UpdateWizardCaption(view);

            CurrentViewState.HideAllViews();
            UpdateViewState(view);
            NevoSmart.ShowWaitingDialog(true);
            var context = _aController.Context;

            view.RecreateTopBrandList(context, OnTopBrandSelected);
            CurrentViewState.IsBrandPanelVisible = true;
            NevoSmart.ShowWaitingDialog(false);
            UpdateViewState(view);
        }

        private void OnTypesRetrieved()
        {
            OnTypesRetrieved(CurrentView);
        }

        /// <summary>
        /// With no context device, the type list is shown for a new device. An edit flow with a
        /// device gets the same list with the edit caption. An add flow with a device shows no
        /// panel here.
        /// </summary>
        private void OnTypesRetrieved(ISetupWizardView view)
        {
            CurrentViewState.HideAllViews();
            UpdateViewState(view);

            // Add new device
            if (_aController.Context.CurrentDevice == null)
            {
                UpdateWizardCaption(view);
                string labelHint;
                if (_aController is EditDeviceController)
                {
                    labelHint = NevoResourceManager.GetString("Txt_SetupSelectDeviceTypeReplace");
                }
                else
                {
                    labelHint = NevoResourceManager.GetString("Txt_SetupSelectDeviceTypeAdd");
                }

                view.RecreateTopTypeList(_aController.Context, OnDeviceTypeButtonClicked, labelHint);
                CurrentViewState.IsDeviceTypeVisible = true;
            }
            else
            {
                if (_aController is EditDeviceController)
                {
                    // Change one device
                    string labelHint = NevoResourceManager.GetString("Txt_SetupSelectDeviceTypeReplace");

                    ((SetupWizardViewBase)view).Caption = NevoResourceManager.GetString("EditDeviceWizardTitle");
                    view.RecreateTopTypeList(_aController.Context, OnDeviceTypeButtonClicked, labelHint);
                    CurrentViewState.IsDeviceTypeVisible = true;
                }
            }

            UpdateViewState(view);
            view.CodeTestPanel.Reset();
        }

        private void OnWait(bool isStart)
        {
            NevoSmart.ShowWaitingDialog(isStart);
        }

        /// <summary>
        /// Returns null unless both the group and the brand are non-empty. For example, brand
        /// "A&amp;B" with group "G" loads safe brand "A_B" in group "G"; the name "A_B_G" is only
        /// used in the log line.
        /// </summary>
        private byte[] ReadSetupMap(string deviceGroup, string brand)
        {
            if (!string.IsNullOrEmpty(deviceGroup) && 
                !string.IsNullOrEmpty(brand))
            {
                string safeBrand = SETUP_MAP_SAFE_NAME.Replace(brand, "_");
                string fileName = string.Format("{0}_{1}", 
                                                safeBrand, 
                                                deviceGroup);
                var value = NevoResourceManager.Singleton.LoadSetupMap(SETUP_MAP_PATH, 
                                                                       safeBrand, 
                                                                       deviceGroup);
                Debug.DebugWriteLine(string.Format("File {0}: {1} bytes read", 
                                                   fileName, 
                                                   value == null ? 0 : value.Length));
                return value;
            }
            return null;
        }

        /// <summary>
        /// Requires both a room and a device. Otherwise the room's default device is left as it is.
        /// </summary>
        private void SelectDevice(Device device)
        {
            if (_room != null && device != null)
            {
                Debug.DebugWriteLine(string.Format("Selecting device: {0} (code: '{1}', type: '{2}')",
                                        device.Label,
                                        device.CodeSet,
                                        device.DeviceType));
                _room.DefaultDevice = device;
            }
        }

        /// <summary>
        /// After a delete, the first remaining device becomes the default. If the room has none,
        /// the default is cleared to null.
        /// </summary>
        private void SelectDeviceAfterDelete()
        {
            if (_room != null)
            {
                Debug.WriteLine("SelectDeviceAfterDelete...");
                if (_room.Devices != null && _room.Devices.Length > 0)
                {
                    _room.DefaultDevice = _room.Devices[0];
                }
                else
                {
                    _room.DefaultDevice = null;
                }
            }
        }

        /// <summary>
        /// The body lists the OS version, tablet maker and model, device type and brand, then a
        /// blank line and the missing-brand text. The recipient and subject come from resources.
        /// </summary>
        private void SendBrandNotFoundFeedbackEmail(string deviceTypeName, string brand)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format(NevoResourceManager.GetString("Email_Feedback_OS"), SystemInfo.OSVersion))
                .AppendLine(string.Format(NevoResourceManager.GetString("Email_Feedback_TabletModel"), 
                                            SystemInfo.Manufacturer,
                                            SystemInfo.Model))
                .AppendLine(
                    string.Format(NevoResourceManager.GetString("Email_Feedback_DeviceType"), deviceTypeName))
                .AppendLine(string.Format(NevoResourceManager.GetString("Email_Feedback_Brand"), brand))
                .AppendLine(string.Empty)
                .AppendLine(
                    string.Format(NevoResourceManager.GetString("MissingBrandEmailText"), brand));

            EmailHelper.StartEmail(NevoResourceManager.GetString("Email_Feedback_To"),
                                NevoResourceManager.GetString("Email_Feedback_Subject"),
                                sb.ToString());
        }

        /// <summary>
        /// Has an effect only when the flow is in CodeTestStateSmart, and is used before a code or
        /// model search restarts testing.
        /// </summary>
        private void SetNoInitialize()
        {
            var state = _aController.Context.CurrentState as CodeTestStateSmart;
            if (state != null)
            {
                state.NoInitialize = true;
            }
        }

        private void SetValidationType(CodeSetDialogBox.InputTextCheckType checkType)
        {
            CurrentView.DialogBox.CheckType = checkType;
        }

        /// <summary>
        /// Paired with UnsetViewEvents in SwitchView, so only the current view drives this
        /// controller. The cast requires the view to be a SetupWizardViewBase.
        /// </summary>
        private void SetViewEvents(ISetupWizardView view, ICodeTestPanelView codeTestPanelView)
        {
            codeTestPanelView.TestIrPressed += OnTestIrPressed;
            codeTestPanelView.TestIrReleased += OnTestIrReleased;
            codeTestPanelView.WorksClicked += OnIrWorksClicked;
            codeTestPanelView.DoesNotWorkClicked += OnIrDoesNotWorkClicked;
            codeTestPanelView.ModelSearchClicked += OnModelSearchClicked;
            codeTestPanelView.CodeSearchClicked += OnCodeSearchClicked;

            view.DeviceCustomizationPanel.CurrentView.Finish += OnDeviceCustomizationFinish;
            view.DeviceCustomizationPanel.CurrentView.CustomizationRemoteView.StateChanged += OnCustomizationRemoteStateChanged;
            view.BackClicked += OnSetupViewBackHardKeyClicked;
            ((SetupWizardViewBase)view).CloseButtonClicked += OnCloseWizard;
        }

        /// <summary>
        /// The dialog is prefilled with the saved code text and accepts digits only. Removing the
        /// text handler before adding it keeps one subscription when the dialog is reopened.
        /// </summary>
        private void ShowCodeSearchDialog()
        {
            CurrentView.DialogBox.SetText(NevoResourceManager.GetString("Dlg_DeviceCode_Title"), 
                                          NevoResourceManager.GetString("Dlg_DeviceCode_Text"), 
                                          NevoResourceManager.GetString("Dlg_DeviceCode_Hint"), 
                                          CurrentViewState.CodeSearchText);
            SetValidationType(CodeSetDialogBox.InputTextCheckType.DigitEntered);
            CurrentView.DialogBox.TextChanged -= OnCodeSearchTextChanged;
            CurrentView.DialogBox.TextChanged  += OnCodeSearchTextChanged;
            CurrentView.ShowPopup(OnDirectCodeEntered);
        }

        /// <summary>
        /// Does nothing without a code set. The add-or-edit choice compares exact types, so only a
        /// plain AddDeviceController gets the default label. An edit flow shows the device's own
        /// label.
        /// </summary>
        private void ShowDeviceCustomizationPanel(ISetupWizardView view, bool initDeviceCustomizationPanel)
        {
            DeviceContext controllerContext = _aController.Context;

            bool isOpenDrawer = CurrentViewState.IsOpenCustomizationRemoteDrawer;
            bool isAdd = _aController.GetType() == typeof(AddDeviceController);

            if (!string.IsNullOrEmpty(controllerContext.Codeset))
            {
                if (initDeviceCustomizationPanel)
                {
                    controllerContext.OnWait(true);
                    view.DeviceCustomizationPanel.CurrentView.CurrentDevice = controllerContext.CurrentDevice;

                    if (isAdd)
                    {
                        view.DeviceCustomizationPanel.CurrentView.DeviceName = GetDefaultDeviceLabel(controllerContext);
                    }
                    else
                    {
                        view.DeviceCustomizationPanel.CurrentView.DeviceName = controllerContext.CurrentDevice.Label;
                    }
                }

                CurrentViewState.IsCustomizationPanelVisible = true;
                // The drawer flag read on entry is written back after the panel flag is set.
                CurrentViewState.IsOpenCustomizationRemoteDrawer = isOpenDrawer;
                UpdateViewState(view);
                controllerContext.OnWait(false);
            }
        }

        /// <summary>
        /// Prefilled with the saved model text. The input check requires at least three characters.
        /// </summary>
        private void ShowModelSearchDialog()
        {
            CurrentView.DialogBox.SetText(NevoResourceManager.GetString("Dlg_ModelNumber_Title"), 
                                          NevoResourceManager.GetString("Dlg_ModelNumber_Text"), 
                                          NevoResourceManager.GetString("Dlg_ModelNumber_Hint"), 
                                          CurrentViewState.ModelSearchText, 
                                          true);
            CurrentView.DialogBox.TextChanged -= OnModelSearchTextChanged;
            CurrentView.DialogBox.TextChanged += OnModelSearchTextChanged;
            SetValidationType(CodeSetDialogBox.InputTextCheckType.LeastThreChars);
            CurrentView.ShowPopup(OnModelNumberEntered);
        }

        /// <summary>
        /// Always paired with UnsubscribeControllerEvents around each controller replacement, so
        /// one set of handlers exists at a time. The settings handler moves with it.
        /// </summary>
        private void SubscribeControllerEvents()
        {
            _aController.Context.TypesRetrieved += OnTypesRetrieved;
            _aController.Context.SubtypesRetrieved += OnSubtypesRetrieved;
            _aController.Context.TopBrandsRetrieved += OnTopBrandsRetrieved;
            _aController.Context.BrandsRetrieved += OnBrandsRetrieved;
            _aController.Context.NoCodesFound += OnNoCodesFound;
            _aController.Context.IrFunctionAvailable += OnIrFunctionAvailable;
            _aController.Context.CodeSetupComplete += OnCodeSetupComplete;
            _aController.Context.NoCodesWorked += OnNoCodesWorked;
            _aController.Context.Finish += OnDeviceConfigured;
            _aController.Context.Wait += OnWait;
            _aController.Context.RequestRedraw += OnRequestRedraw;
            _aController.Context.NoConnection += OnNoConnection;

            if (_config != null)
            {
                _config.Settings.ConfigChanged += OnSettingsChanged;
            }
        }

        /// <summary>
        /// Choice order when the wizard closes: the remembered _currentDevice first. Then the last
        /// selected device if it is still in the room. Then the current default, then the first
        /// ghosted device (null if none). An empty room gets null.
        /// </summary>
        private void UnselectDevice()
        {
            if (_room != null)
            {
                Debug.WriteLine("UnselectDevice...");
                if (_currentDevice != null)
                {
                    _room.DefaultDevice = _currentDevice;
                }
                else
                {
                    if (_room.Devices != null && _room.Devices.Length > 0)
                    {
                        if (_lastSelectedDevice != null && _room.Devices.Contains(_lastSelectedDevice))
                        {
                            _room.DefaultDevice = _lastSelectedDevice;
                            return;
                        }

                        var current = _room.DefaultDevice;
                        var ghosted = _room.Devices.Where(d => d.IsGhostedDevice).FirstOrDefault();

                        if (current != null)
                            _room.DefaultDevice = current;
                        else
                            _room.DefaultDevice = ghosted;
                    }
                    else
                    {
                        _room.DefaultDevice = null;
                    }
                }
            }
        }

        private void UnsetViewEvents(ISetupWizardView view, ICodeTestPanelView codeTestPanelView)
        {
            codeTestPanelView.TestIrPressed -= OnTestIrPressed;
            codeTestPanelView.TestIrReleased -= OnTestIrReleased;
            codeTestPanelView.WorksClicked -= OnIrWorksClicked;
            codeTestPanelView.DoesNotWorkClicked -= OnIrDoesNotWorkClicked;
            codeTestPanelView.ModelSearchClicked -= OnModelSearchClicked;
            codeTestPanelView.CodeSearchClicked -= OnCodeSearchClicked;

            view.DeviceCustomizationPanel.CurrentView.Finish -= OnDeviceCustomizationFinish;
            view.DeviceCustomizationPanel.CurrentView.CustomizationRemoteView.StateChanged -= OnCustomizationRemoteStateChanged;
            view.BackClicked -= OnSetupViewBackHardKeyClicked;
            ((SetupWizardViewBase)view).CloseButtonClicked -= OnCloseWizard;
        }

        /// <summary>
        /// Without a controller there is nothing to detach. This covers the first call from
        /// CreateControllers.
        /// </summary>
        private void UnsubscribeControllerEvents()
        {
            if (_aController == null)
            {
                return;
            }

            _aController.Context.TypesRetrieved -= OnTypesRetrieved;
            _aController.Context.SubtypesRetrieved -= OnSubtypesRetrieved;
            _aController.Context.TopBrandsRetrieved -= OnTopBrandsRetrieved;
            _aController.Context.BrandsRetrieved -= OnBrandsRetrieved;
            _aController.Context.NoCodesFound -= OnNoCodesFound;
            _aController.Context.IrFunctionAvailable -= OnIrFunctionAvailable;
            _aController.Context.CodeSetupComplete -= OnCodeSetupComplete;
            _aController.Context.NoCodesWorked -= OnNoCodesWorked;
            _aController.Context.Finish -= OnDeviceConfigured;
            _aController.Context.Wait -= OnWait;
            _aController.Context.RequestRedraw -= OnRequestRedraw;
            _aController.Context.NoConnection -= OnNoConnection;

            if (_config != null)
            {
                _config.Settings.ConfigChanged -= OnSettingsChanged;
            }
        }

        private void UpdateCustomizationDrawerState(ISetupWizardView view)
        {
            if (view.Visible)
            {
                if (view.DeviceCustomizationPanel.Visible)
                {
                    if (CurrentViewState.IsOpenCustomizationRemoteDrawer)
                    {
                        if (!view.DeviceCustomizationPanel.CurrentView.CustomizationRemoteView.IsOpen)
                        {
                            view.DeviceCustomizationPanel.CurrentView.CustomizationRemoteView.Open();
                        }
                    }
                    else
                    {
                        view.DeviceCustomizationPanel.CurrentView.CustomizationRemoteView.Close();
                        view.DeviceCustomizationPanel.CurrentView.CustomizationRemoteView.Visible = false;
                    }
                }
            }
            else
            {
                if (view.DeviceCustomizationPanel.CurrentView.CustomizationRemoteView.IsOpen)
                {
                    view.DeviceCustomizationPanel.CurrentView.CustomizationRemoteView.Close();
                    CurrentViewState.IsCustomizationPanelVisible =
                        CurrentViewState.IsOpenCustomizationRemoteDrawer =
                        view.DeviceCustomizationPanel.Visible = false;
                }
            }
        }

        /// <summary>
        /// The caption follows the controller kind. A null view is ignored.
        /// </summary>
        private void UpdateWizardCaption(ISetupWizardView view)
        {
            if (view != null)
            {
                if (_aController is EditDeviceController)
                {
                    ((SetupWizardViewBase)view).Caption = NevoResourceManager.GetString("EditDeviceWizardTitle");
                }
                else
                {
                    ((SetupWizardViewBase)view).Caption = NevoResourceManager.GetString("AddDeviceWizardTitle");
                }
            }
        }
        #endregion


        #region base
        /// <summary>
        /// When a view was already attached, its handlers are removed and each panel flagged in the
        /// view state is rebuilt on the new view. The new view is always wired up before the base
        /// switch.
        /// </summary>
        protected override void SwitchView(ISetupWizardView oldView, ISetupWizardView newView)
        {
            
            if (CurrentView != null)
            {

                UnsetViewEvents(CurrentView, CurrentView.CodeTestPanel.CurrentView);

                UpdateWizardCaption(newView);

                if (CurrentViewState != null)
                {
                    if (CurrentViewState.IsBrandPanelVisible)
                    {
                        OnTopBrandsRetrieved(newView);
                    }

                    if (CurrentViewState.IsCodeTestPanelVisible)
                    {
                        OnIrFunctionAvailable(false, newView);
                    }

                    if (CurrentViewState.IsDeviceTypeVisible)
                    {
                        OnTypesRetrieved(newView);
                    }

                    if (CurrentViewState.IsOtherTypesDialogVisible)
                    {
                        // The search text is copied before the rebuild, because the rebuild
                        // attaches the text handler and then clears the search box with an empty
                        // string.
                        var otherTypesSearchDialogText = CurrentViewState.OtherTypesSearchDialogText;
                        OnSubtypesRetrieved(newView);
                        newView.DeviceFullTypePanel.UpdateSearchBox(otherTypesSearchDialogText);
                    }

                    if (CurrentViewState.IsOtherBrandsDialogVisible)
                    {
                        var brandsSearchDialogText = CurrentViewState.BrandsSearchDialogText;
                        OnBrandsRetrieved(newView);
                        newView.DeviceFullBrandPanel.UpdateSearchBox(brandsSearchDialogText);
                    }

                    if (CurrentViewState.IsCustomizationPanelVisible)
                    {
                        // False keeps the customization panel from being refilled.
                        OnCodeSetupComplete(newView, false);
                    }
                }
            }

            SetViewEvents(newView, newView.CodeTestPanel.CurrentView);
            base.SwitchView(oldView, newView);
        }
        #endregion
    }
}
