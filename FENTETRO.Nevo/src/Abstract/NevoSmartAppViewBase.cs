/*
 * Runs the main remote-control screen as a Panel. It lays out the header, tab bar, device and
 * shortcut lists, drawers, control panel and channel guide, and wires their events to the room, IR
 * blaster and wizard logic held here. The constructor lays out the controls through InternalInit,
 * and Init then creates the room list, dialogs and wizard views and selects the first room.
 * Selecting a room hands the Room to every child view and calls SelectIRBlaster, which sets up
 * SetupManager and BlasterManager for the room's bridge, the device's own IR emitter, or none.
 * Bridge discovery runs through BridgeLocator events that drive the searching, found and not-found
 * dialogs and update the blasters saved in the configuration. Popups shown through ShowPopup and
 * visible wizards are pushed onto a stack of visible views, which GoBack reads and which popup
 * closing and wizard hiding pop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.Constants;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services;
using FENTETRO.Services.Blaster;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Config.HomeControl;
using FENTETRO.Nevo.Controllers;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.BridgeLocation;
using FENTETRO.Nevo.Controls.EPG;
using FENTETRO.Nevo.Controls.ImportUCEActivities;
using FENTETRO.Nevo.Controls.KeyEdit;
using FENTETRO.Nevo.Controls.Menu;
using FENTETRO.Nevo.Controls.Portal;
using FENTETRO.Nevo.Controls.Setup;
using FENTETRO.Nevo.Controls.Settings;
using FENTETRO.Nevo.Controls.Shortcuts;
using FENTETRO.Nevo.Enums;
using FENTETRO.Nevo.EPG;
using FENTETRO.Nevo.Interfaces;
using FENTETRO.Nevo.ObjectStore;
using FENTETRO.Nevo.Flow.Implementation.RoomFlow.Delete;
using FENTETRO.Nevo.Utils;
using FENTETRO.Nevo.Views;
using FENTETRO.Nevo.Views.Landscape;
using FENTETRO.Nevo.Views.Interfaces;
using com.fentetro.nevo.render;
using ThreadState = System.Diagnostics.ThreadState;

namespace FENTETRO.Nevo.Abstract
{
    /// <summary>
    /// Base of the main view. Subclasses supply the list, drawer, guide and control panel pieces
    /// through the abstract Add* hooks, and the explicit IView members at the end of the class
    /// forward to the Panel's own members.
    /// </summary>
    public abstract class NevoSmartAppViewBase : Panel, INevoSmartAppView
    {
        /// <summary>
        /// Signature of SubControlVisibilityChanged: the drawable whose visibility changed and
        /// whether it is now shown. It is raised for popups, wizards and the shortcut list.
        /// </summary>
        public delegate void SubControlVisibilityChangedHandler(Drawable sender, bool visible);
        public event EventHandler ConfigurationChanged;
        /// <summary>
        /// Raised by AddRoomList each time a new RoomListMenu has been created and wired, before
        /// its selected index is set.
        /// </summary>
        public event EventHandler RoomListRecreated;
        /// <summary>
        /// Height in pixels of the header strip that holds the logo and tab control. The content
        /// background is placed directly below it, and ControlPanelHeight and AddContentBackground
        /// subtract it from Height.
        /// </summary>
        public const int TopHeight = 60;
        /// <summary>
        /// Target y of the drop-down arrows, set to 35 in the constructor. The menu and room list
        /// receive it relative to their own Y, so a list at Y 10 gets an arrow offset of 25.
        /// </summary>
        private int _arrowYPosition;
        /// <summary>
        /// Serializes creating and showing dialogs that can be requested from BridgeLocator
        /// callbacks, background tasks and the UI.
        /// </summary>
        private readonly object _lockObj = new object();
        /// <summary>
        /// Stamped by every SelectIRBlaster call. When a Portal bridge fails to register, the
        /// background task compares the time elapsed since this stamp before showing the bridge
        /// warning.
        /// </summary>
        private DateTime _TimeStarted = DateTime.Now;
        /// <summary>
        /// Dialog fields marked volatile are assigned from callback threads as well as the UI
        /// thread.
        /// </summary>
        private volatile IrBridgesFoundDialog _irBridgesFoundDialog;
        private KeyEditOverlay _keyEditOverlay;
        private volatile MessageBox _messageBox;
        private volatile NoIrBridgesFoundDialog _noIrBridgesFoundDialog;
        /// <summary>
        /// Non-null after CheckForPortalUpdate reports a successful update. The next PortalReady
        /// then closes portal_messagebox and shows the update-completed message; only null versus
        /// non-null is tested.
        /// </summary>
        private String Waiting_for_portal;
        /// <summary>
        /// Message box captured by CheckForPortalUpdate so that PortalReady can close it. It is set
        /// only when that call created the shared message box.
        /// </summary>
        private MessageBox portal_messagebox;
        /// <summary>
        /// Currently selected room. It is null before the first selection, after a room delete, or
        /// when the selected index is past the end of the rooms.
        /// </summary>
        private Room _room;
        private RoomEditDialog _roomDialog;
        private volatile SearchingDialog _searchingDialog;
        private volatile TurnOnWiFiDialog _turnOnWifiDialog;
        /// <summary>
        /// Popups and wizards in the order they were shown. Peek gives CurrentVisibleView, which
        /// GoBack dispatches on.
        /// </summary>
        private Stack<Drawable> _visibleViews;

        protected AboutWindow _aboutWindow;
        protected ChannelGuideView _chanGuideView;
        protected ExpandableContentPanel _channelGuidePanel;
        protected Configuration _config;
        protected Drawable _contentBg;
        protected ControlPanelViewController _controlPanel;
        protected DeviceDrawerView _deviceDrawer;
        protected IDeviceListView _deviceList;
        protected FENTETRO.Nevo.Controls.Help.HelpWindow _helpWindow;
        protected InitialEPGView _initialEPGView;
        protected Location _location;
        protected NevoLogoControl _logoControl;
        protected MainMenu _menu;
        protected FENTETRO.Nevo.Controls.PowerInputPanel.PowerInputPopup _powerInputPopup;
        protected RoomListMenu _roomList;
        protected RunShortcutDialog _runShortcutDialog;
        protected SettingsDialogViewController _settingsDialog;
        protected SetupDeviceWizardOverlay _setupWizardOverlay;
        protected IShortcutListView _shortcutList;
        protected NevoTabControl _tabControl;
        protected ThemeManager _themes;
        /// <summary>
        /// When true, the device list, shortcut list and content background stay hidden on the Room
        /// and Shortcuts tabs. It is set when the content strip would be shorter than 200 pixels,
        /// or by the tab handler on small screens, and nothing in this class sets it back to false
        /// after construction.
        /// </summary>
        protected bool _hideContent;
        protected VolumeDrawerView _volumeDrawer;
        protected WarningPopupDialog _warningDialog;
        protected IRBridgeWarningDialog _IRBridgeWarningDialog;

        /// <summary>
        /// When true, AddDeviceDrawer opens the newly created drawer at once.
        /// </summary>
        private bool _isDeviceDrawerOpen;
        /// <summary>
        /// Set by IRBridgeErrorStatusEvent. ShowIRBridgeWarningDialog shows the warning when this
        /// flag or its force argument is true, and clears the flag once the dialog is shown.
        /// </summary>
        private Boolean _needShowIRBridgeError;

        /// <summary>
        /// Layout hooks called by InternalInit in a fixed order. AddDeviceList and AddShortcutList
        /// must assign _deviceList and _shortcutList before their events are wired, and
        /// SetControlPanelView is called from AddControlPanel.
        /// </summary>
        protected abstract void AddChannelGuidePanel();
        protected abstract void AddDeviceList();
        protected abstract void AddDeviceWizardOverlay();
        protected abstract void AddShortcutList();
        protected abstract void AddVolumeDrawer(ThemeManager themes);
        protected abstract void SetControlPanelView(ControlPanel view);


        /// <summary>
        /// Requires config.AllLocations to hold at least one location. Its RoomChanged event is
        /// always subscribed, but _location is set only when a default user exists. Fields are
        /// assigned before InternalInit, because the layout code reads _themes, _config and
        /// _location.
        /// </summary>
        protected NevoSmartAppViewBase(ThemeManager themes, int width, int height, Configuration config,
                                           SettingsDialogViewController settingsDialogViewController,
                                           ControlPanelViewController controlPanelViewController)
            : base(width, height)
        {
            _themes = themes;
            _config = config;
            // Room additions on the first location re-enable the second menu entry (see
            // OnConfigRoomChanged).
            _config.AllLocations[0].RoomChanged += OnConfigRoomChanged;
            _settingsDialog = settingsDialogViewController;
            _controlPanel = controlPanelViewController;
            _hideContent = false;

            // Without a default user _location stays null, and AddMenu and AddRoomList receive
            // that null.
            if (_config.DefaultUser != null)
            {
                _location = _config.AllLocations[0];
            }
            _arrowYPosition = 35;
            // Builds all child controls. The room list, dialogs and wizards come later, from Init.
            InternalInit();
        }


        /// <summary>
        /// Called when a BLE Portal peripheral becomes usable. It registers the peripheral, leaves
        /// demo mode, finishes a pending over-the-air update, advances the IR accessory wizard and
        /// subscribes to battery reports. It is also called from OnIrBridgesFoundDialogClosed for
        /// Portal bridges.
        /// </summary>
        public void PortalReady(BLEPeripheral peripheral)
        {
            if (_room != null)
            {
                // The peripheral is added when the room has no blaster yet, or when the room's
                // blaster address equals the peripheral's UUID text, compared without regard to
                // case.
                if (_room.Blaster == null ||
                    string.Compare(_room.Blaster.Address, peripheral.UUIDText, true) == 0)
                {
                    Debug.DebugWriteLine("Added BLE blaster to room");
                    BlasterManager.Singleton.AddBLEBlaster(peripheral);
                }

            }

            // Demo mode is switched off on the tab control directly, not through the DemoMode
            // setter, so AppSettings.DemoMode keeps its stored value.
            _tabControl.EnableDemoMode = false;

            // Only true after a successful update started by CheckForPortalUpdate. The result box
            // is closed with OK and both markers are cleared, so the completion message is shown
            // once.
            if (Waiting_for_portal != null)
            {
                if (portal_messagebox != null)
                {
                    portal_messagebox.Close(PopupResult.OK);
                    portal_messagebox = null;
                }

                Waiting_for_portal = null;

                // The completion message is shown from a separate thread, so this method does not
                // wait for it.
                new Thread(() => {
                    ShowErrorMessageBox(NevoResourceManager.GetString("Portal_UpdateCompleted"));
                }).Start();
            }

            // Moves a running IR accessory wizard to its Connected step.
            if (IRAccessoryView != null)
            {
                IRAccessoryView.CurrentView.GoToStep(IRAccessoryWizardStep.Connected);
            }

            // Each call made while the current blaster variant is Portal registers another
            // BatteryStatusCallback, and every registered callback reports to ShowBatteryWarning.
            if (BlasterManager.Singleton.CurrentBlasterVariant == BlasterVariant.Portal)
            {
                var cb = new BatteryStatusCallback();
                cb.ServiceIsReady += ShowBatteryWarning;
                JavaServicesManager.Singleton.BlasterService.RegisterBatteryStatusCallback(cb);
            }
        }

        public ChannelGuideView ChannelGuide
        {
            get { return _chanGuideView; }
        }

        public Configuration Configuration
        {
            get { return _config; }
        }

        public ControlPanelViewController ControlPanel
        {
            get { return _controlPanel; }
        }

        /// <summary>
        /// Space left below the header and the visible content strip. Example: Height 800 with a
        /// 245-pixel content background gives 800 - 60 - 245 = 495; with _hideContent set it gives
        /// 800 - 60 = 740.
        /// </summary>
        public int ControlPanelHeight
        {
            get
            {
                var headerHeight = 0;
                headerHeight = TopHeight;
                if (_contentBg != null && !_hideContent)
                    headerHeight += _contentBg.Height;
                return Height - headerHeight;
            }
        }

        /// <summary>
        /// Reading it returns the top of the visible-view stack, or null when the stack is empty.
        /// Setting it pushes a new entry; it never replaces the current top.
        /// </summary>
        public Drawable CurrentVisibleView
        {
            get
            {
                if (_visibleViews.Count > 0)
                {
                    return _visibleViews.Peek();
                }
                else
                {
                    return null;
                }
            }
            set
            {
                _visibleViews.Push(value);
            }
        }

        /// <summary>
        /// Reads the tab control's demo flag. Setting it persists the value to AppSettings, but a
        /// device with a local IR blaster always ends up with demo mode off, even when true is
        /// assigned.
        /// </summary>
        public bool DemoMode
        {
            get { return _tabControl.EnableDemoMode; }
            set
            {
                if (BlasterManager.Singleton.HasLocalIRBlaster)
                {
                    value = false;
                }

                _tabControl.EnableDemoMode = value;
                AppSettings.Instance.DemoMode = value;
            }
        }

        public DeviceDrawerView DeviceDrawer
        {
            get { return _deviceDrawer; }
        }

        public IDeviceListView DeviceList
        {
            get { return _deviceList; }
        }

        public Location Location
        {
            get { return _location; }
        }

        public NevoLogoControl LogoControl
        {
            get { return _logoControl; }
        }

        /// <summary>
        /// These wizard controllers belong to the NevoSmart singleton. The properties only forward
        /// to it, so the same controllers are seen from every view.
        /// </summary>
        public ProgramGuideController ProgramGuideWizardView
        {
            get { return NevoSmart.Instance.ProgramGuideController; }
        }

        public Room Room
        {
            get { return _room; }
        }

        public RoomEditDialog RoomEditDialog
        {
            get { return _roomDialog; }
        }

        public DropDownButton RoomList
        {
            get { return _roomList; }
        }

        public NevoTabControl.TabIndex SelectedTab
        {
            get { return _tabControl.SelectedTabIndex; }
            set { _tabControl.SelectedTabIndex = value; }
        }

        public SettingsDialogViewController SettingsDialog
        {
            get { return _settingsDialog; }
        }

        public SetupDeviceController SetupDeviceView
        {
            get { return NevoSmart.Instance.SetupDeviceControl; }
        }

        public SetupShortcutController SetupShortcutView
        {
            get { return NevoSmart.Instance.SetupShortcutControl; }
        }

        public bool ShowIRWizardAfterEdit { get; set; }

        public SetupIRAccessoryController IRAccessoryView
        {
            get { return NevoSmart.Instance.SetupIRAccessoryController; }
        }

        public SetupDeviceWizardOverlay SetupWizardOverlay
        {
            get { return _setupWizardOverlay; }
        }

        public IShortcutListView ShortcutList
        {
            get { return _shortcutList; }
        }

        public NevoTabControl TabControl
        {
            get { return _tabControl; }
        }

        public NevoTheme Theme
        {
            get { return _themes.AppTheme; }
        }

        public NevoSmartTurnWizardController TurnWizardController
        {
            get { return NevoSmart.Instance.TurnWizardController; }
        }

        /// <summary>
        /// Exposes the live stack, not a copy, so pushing or popping through it changes what GoBack
        /// and OnPopupClosed see.
        /// </summary>
        public Stack<Drawable> VisibleViews
        {
            get { return _visibleViews; }
        }

        public VolumeDrawerView VolumeDrawer
        {
            get { return _volumeDrawer; }
        }

        /// <summary>
        /// Removes the previous menu and builds a new one for the current location. The menu is not
        /// added to this panel here; AddTabControl hands it to the tab control.
        /// </summary>
        private void AddMenu()
        {
            Remove(_menu);
            _menu = new MainMenu(_themes.AppTheme, _location);
            _menu.IndexSelected += OnMenuIndexSelected;
            _menu.IndexPressed += OnMenu_IndexPressed;
        }

        /// <summary>
        /// Builds the logo control from the connected image, three not-connected frames and four
        /// sending frames, and places the tab divider to its right. The logo width is taken from
        /// the connected image.
        /// </summary>
        private void AddMenuAbout()
        {
            var normalLogo = new Image(_themes.AppTheme[NevoTheme.Setup.nevo_connected]);
            var errorLogo = new[]
                {
                    new Image(_themes.AppTheme[NevoTheme.Setup.nevo_notconnected_1]),
                    new Image(_themes.AppTheme[NevoTheme.Setup.nevo_notconnected_2]),
                    new Image(_themes.AppTheme[NevoTheme.Setup.nevo_notconnected_3])
                };
            var animation = new[]
                {
                    new Image(_themes.AppTheme[NevoTheme.Setup.nevosendingir1]), 
                    new Image(_themes.AppTheme[NevoTheme.Setup.nevosendingir2])
                    , new Image(_themes.AppTheme[NevoTheme.Setup.nevosendingir3]), new Image(_themes.AppTheme[NevoTheme.Setup.nevosendingir4])
                };
            _logoControl = new NevoLogoControl(normalLogo, errorLogo, animation, normalLogo.Width);
            _logoControl.Clicked += NevoLogoButton_Clicked;
            var tabDivider = new Image(_themes.AppTheme[NevoTheme.Setup.tabdivider]);
            // 30 is half of TopHeight, so subtracting the logo's CenterY centres it vertically in
            // the header.
            Add(0, 30 - _logoControl.CenterY, _logoControl);
            Add(_logoControl.Width, 0, tabDivider);
        }

        /// <summary>
        /// The tab bar fills the header to the right of the logo, minus a 2-pixel gap. Example:
        /// Width 1280 and a 100-pixel logo give 1178. A RoomDeviceListMenu of width 300 shrinks
        /// that by 290, to 888.
        /// </summary>
        private void AddTabControl()
        {
            var tabContainerWidth = Width - _logoControl.Width - 2;

            // InternalInit calls AddDeviceList after this method, so on a first build _deviceList
            // is still null and the test is false.
            if (_deviceList is RoomDeviceListMenu)
            {
                tabContainerWidth -= (_deviceList.Width - 10);
            }

            _tabControl = new NevoTabControl(_themes.AppTheme, tabContainerWidth, TopHeight);
            Add(_logoControl.Right + 2, 0, _tabControl);
            _tabControl.MainMenu = _menu;
            _tabControl.TabItemSelectedEvent += NevoTabControl_TabItemSelectedEvent;
        }

        /// <summary>
        /// Called on every touch-down. Only the volume drawer is checked, and a touch inside it
        /// leaves it open.
        /// </summary>
        private void CloseDrawersIfOutsideSelected(int x, int y)
        {
            if (_volumeDrawer.IsOpen && !_volumeDrawer.Contains(x, y))
            {
                _volumeDrawer.Close();
            }
        }

        /// <summary>
        /// Calls Disable on every direct child that implements IDisableOnMacro. Shortcut recording
        /// calls it with true, and stopping or timing out calls it with false.
        /// </summary>
        private void DisableWorkspace(bool disable)
        {
            foreach (var view in _controls)
            {
                if (view is IDisableOnMacro)
                {
                    (view as IDisableOnMacro).Disable(disable);
                }
            }
        }

        /// <summary>
        /// Shows or hides the control panel, device drawer and volume drawer together around
        /// wizards. The drawers stay hidden while the room has no devices.
        /// </summary>
        private void DisplayMainView(bool isVisible)
        {
            _controlPanel.CurrentView.Visible = isVisible;

            if (_room != null && _room.Devices != null && _room.Devices.Length > 0)
            {
                _deviceDrawer.Visible = isVisible;
                _volumeDrawer.Visible = isVisible;
            }
            else
            {
                _deviceDrawer.Visible = false;
                _volumeDrawer.Visible = false;
            }

            // The drawers are hidden again when the selected list item has no device or its device
            // has no codeset. The drawer still receives the selected device so it reflects the
            // current choice.
            if (isVisible && _deviceList != null && _deviceList.SelectedItem != null)
            {
                if (_deviceList.SelectedItem.Device == null ||
                    string.IsNullOrEmpty(_deviceList.SelectedItem.Device.CodeSet))
                {
                    _deviceDrawer.Visible = false;
                    _volumeDrawer.Visible = false;
                }

                _deviceDrawer.UpdateSelectedDevice(_deviceList.SelectedItem.Device);
            }
        }

        /// <summary>
        /// Deletes the room synchronously through DeleteRoomController, rebuilds the room list, and
        /// then selects the first room in _config.AllRooms, or clears the guide, tab control and
        /// setup view when none remain.
        /// </summary>
        private void DoRoomDelete(Room target, RoomListMenu sender)
        {
            new DeleteRoomController(SetupManager.Singleton, BlasterManager.Singleton, DeviceManager.Singleton,
                            _config.DefaultLocation, _config.DefaultUser, target, _config).ProcessRequest();

            // With _room cleared, the selection that follows does not detach its DeviceChanged
            // handler from the deleted room.
            _room = null;
            AddRoomList();

            if (_config.AllRooms.Length > 0)
            {
                SelectRoom(_config.AllRooms[0]);
            }
            else
            {
                SetupDeviceView.CurrentView.Visible = false;
                _chanGuideView.CurrentRoom = null;
                _tabControl.CurrentRoom = null;
            }
        }

        /// <summary>
        /// Adapts the RoomListMenu edit event to the public overload, always pre-filling the dialog
        /// from the room.
        /// </summary>
        private void DoRoomEdit(Room target, RoomListMenu sender)
        {
            DoRoomEdit(target, true);
        }

        /// <summary>
        /// Opens the shortcut wizard in edit mode for the shortcut picked in the list.
        /// </summary>
        private void EditShortcut(Shortcut shortcut)
        {
            SetupShortcutView.CurrentShortcut = shortcut;
            SetupShortcutView.Mode = WizardViewMode.Edit;
            ShowHideShortcutWizard(true);
        }

        /// <summary>
        /// Builds the models shown in the bridges-found dialog: connected ones first, then new,
        /// then missed. Connected and missed bridges get the room whose blaster Address, not MAC,
        /// equals theirs, or null when no room matches.
        /// </summary>
        private List<IrBridgeModel> GetBridges(List<BlasterInfo> newBlasters, List<BlasterInfo> missedBlasters, List<BlasterInfo> connectedBlasters)
        {
            var irBridges = new List<IrBridgeModel>();
            //Add connected blasters
            if (connectedBlasters != null)
            {
                // SingleOrDefault throws when two rooms share the address. The exception is logged
                // and none of the connected bridges are added, because ToList runs inside the try.
                try
                {
                    var connectedBridges = connectedBlasters.Select(f => new IrBridgeModel(IrBridgeStatus.Connected, f, _config.AllRooms.Where(k => k.Blaster != null && !string.IsNullOrEmpty(k.Blaster.Address)).SingleOrDefault(k => k.Blaster.Address.Equals(f.Address))));
                    if (connectedBridges != null) irBridges.AddRange(connectedBridges.ToList());
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e.ToString());
                }
            }

            //Add new blasters
            if (newBlasters != null)
                irBridges.AddRange(newBlasters.Select(f => new IrBridgeModel(IrBridgeStatus.New, f, null)));

            //Add missed blasters
            if (missedBlasters != null)
            {
                // An exception here is logged as well, and the missed group is left out or left
                // incomplete.
                try
                {
                    var missedBridges = missedBlasters.Select(f => new IrBridgeModel(IrBridgeStatus.Missed, f, _config.AllRooms.Where(k => k.Blaster != null && !string.IsNullOrEmpty(k.Blaster.Address)).SingleOrDefault(k => k.Blaster.Address.Equals(f.Address))));
                    if (missedBridges != null) irBridges.AddRange(missedBridges);
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e.ToString());
                }
            }

            return irBridges;
        }

        private void HandleMessageBoxClosed(Popup p)
        {
            if (SubControlVisibilityChanged != null)
            {
                SubControlVisibilityChanged(p, false);
            }
        }

        /// <summary>
        /// Starts a UCE activity search and import for the whole configuration, passing 1000 as the
        /// second argument.
        /// </summary>
        private void HomeActivitiesAvailable()
        {
            UCEActivityImportManager.Instance.SearchAndImportUCEActivities(_config, 1000);
        }

        //This method uses keymap to determine which blaster binaries are needed, asks BlasterManager for them, and adds them as codesets.
        private void ManageBlasterBinaries(BlasterVariant variant)
        {
            // Example: a room with devices whose codesets are A and B, where only B has a binary
            // for this variant with a non-empty KeyMap, requests A alone. Codesets are matched
            // without regard to case, and a device with an empty codeset is never requested.
            var CodesetList = new List<string>();
            var newBlasterBinaries = new List<BlasterBinary>();
            var blasterBinaries = _config.AllBlasterBinaries;

            if (_room != null && _room.Devices != null)
            {
                foreach (var device in _room.Devices)
                {
                    if (!string.IsNullOrEmpty(device.CodeSet))
                    {
                        var LocalBlasterBinary = blasterBinaries.Where(s => device.CodeSet.Equals(s.Codeset, StringComparison.CurrentCultureIgnoreCase) && s.Variant == variant).FirstOrDefault();
                        if (LocalBlasterBinary == null || LocalBlasterBinary.KeyMap == null || LocalBlasterBinary.KeyMap.Length == 0)
                        {
                            Debug.DebugWriteLine(" -------------Need new blaster binary for : " + device.CodeSet);
                            CodesetList.Add(device.CodeSet);
                        }
                    }
                }

                // The fetch, the registration of each returned binary with MasterControl and the
                // control panel refresh share one try, so one failure skips the rest and is only
                // logged.
                if (CodesetList != null)
                {
                    try
                    {
                        newBlasterBinaries = BlasterManager.Singleton.GetAllBlasterBinaries(CodesetList);
                        if (newBlasterBinaries != null)
                        {
                            foreach (var blasterbinary in newBlasterBinaries)
                            {
                                MasterControl.Instance.AddCodeset(blasterbinary);
                                Debug.DebugWriteLine(" ----------------- Adding new Blasterbinary: " + blasterbinary.Codeset + " - " + blasterbinary.Binary.Length + " = KeyMap:" + (blasterbinary.KeyMap != null ? blasterbinary.KeyMap.Length : 0));
                            }
                        }
                        // Hands the room's default device to the current control panel view again
                        // after the new codesets are registered, so the view is rebuilt for that
                        // device.
                        if (_room.DefaultDevice != null && !string.IsNullOrEmpty(_room.DefaultDevice.CodeSet) && _controlPanel.CurrentView != null)
                        {
                            Debug.DebugWriteLine(" #### Updateing Current device control panel...");
                            _controlPanel.CurrentView.Device = _room.DefaultDevice;
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine(e.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// The logo opens the IR accessory wizard only in demo mode; otherwise the click has no
        /// effect.
        /// </summary>
        private void NevoLogoButton_Clicked()
        {
            if (DemoMode)
                ShowHideIRAccessoryWizard(true, false);
        }

        /// <summary>
        /// Detaching first keeps a repeated scan from attaching the same handlers twice to the
        /// static BridgeLocator events.
        /// </summary>
        private void RegisterBridgeLocatorEvents()
        {
            UnregisterBridgeLocatorEvents();
            BridgeLocator.SearchStarted += OnBridgeLocatorSearchStarted;
            BridgeLocator.SearchCompleted += OnBridgeLocatorSearchCompleted;
            BridgeLocator.NoWiFi += OnBridgeLocatorNoWifi;
        }

        private void UnregisterBridgeLocatorEvents()
        {
            BridgeLocator.SearchStarted -= OnBridgeLocatorSearchStarted;
            BridgeLocator.SearchCompleted -= OnBridgeLocatorSearchCompleted;
            BridgeLocator.NoWiFi -= OnBridgeLocatorNoWifi;
        }

        /// <summary>
        /// Detaches the locator handlers, so later events from this search are ignored, then shows
        /// one reused Wi-Fi dialog under the lock.
        /// </summary>
        private void OnBridgeLocatorNoWifi()
        {
            UnregisterBridgeLocatorEvents();
            lock (_lockObj)
            {
                if (_turnOnWifiDialog == null)
                {
                    _turnOnWifiDialog = new TurnOnWiFiDialog(_themes.AppTheme);
                }

                ShowPopup(_turnOnWifiDialog, null);
            }
        }

        /// <summary>
        /// Sorts located bridges against those saved in the first settings entry by MAC address.
        /// Example: saved {A, B} and found {B, C} give connected [B], missed [A] and new [C]. With
        /// nothing saved, every found bridge is new. New bridges are saved into every settings
        /// entry before the dialog opens.
        /// </summary>
        private void OnBridgeLocatorSearchCompleted(List<BlasterInfo> blasters)
        {
            UnregisterBridgeLocatorEvents();
            if (blasters != null && blasters.Count > 0)
            {
                Debug.WriteLine("Found blasters:");
                blasters.ForEach(f => Debug.WriteLine(String.Format("Blaster name {0}, address {1}", f.Name, f.Address)));
            }

            //Get previously associated blasters (actually from config)
            var savedBlasters = _config.AllSettings.First().FoundBlasters;

            // The searching dialog is stopped before any result dialog is shown.
            StopSearchingDialog();
            if (blasters.Count > 0)
            {
                List<BlasterInfo> connectedBlasters = null;
                List<BlasterInfo> newBlasters = null;
                List<BlasterInfo> missedBlasters = null;

                if (savedBlasters != null && savedBlasters.Count > 0)
                {
                    connectedBlasters = new List<BlasterInfo>();
                    foreach (var blaster in savedBlasters)
                    {
                        // A connected entry is the freshly found BlasterInfo, so it carries the
                        // current IP address rather than the saved one.
                        var connectedb = blasters.Find(b => b.MACAddress == blaster.MACAddress);
                        //we already found this blaster's ip
                        if (connectedb != null && connectedb.MACAddress == blaster.MACAddress)
                            connectedBlasters.Add(connectedb);
                    }

                    // MACs that were saved but not seen in this search.
                    List<string> missedBlastersAddresses = savedBlasters.Select(f => f.MACAddress).Where(f => !blasters.Select(k => k.MACAddress).Contains(f)).ToList();

                    missedBlasters = savedBlasters
                        .Where(f => missedBlastersAddresses.Contains(f.MACAddress))
                        .Select(f => new BlasterInfo(f))
                        .ToList();

                    // MACs seen in this search that were never saved.
                    List<string> newBlasterAddresses = blasters
                        .Select(f => f.MACAddress)
                        .Where(f => !savedBlasters.Select(k => k.MACAddress).Contains(f))
                        .ToList();

                    newBlasters = blasters.Where(f => newBlasterAddresses.Contains(f.MACAddress)).Select(f => new BlasterInfo(f)).ToList();
                }
                else
                {//all newly found
                    newBlasters = blasters;
                }

                //updating config
                if (newBlasters.Count > 0)
                {
                    // The first settings entry stands for all of them. When it has no list yet,
                    // every entry gets a new empty list before the append.
                    if (_config.AllSettings.ToList().First().FoundBlasters == null)
                    {
                        _config.AllSettings.ToList().ForEach(f => f.FoundBlasters = new List<Blaster>());
                    }
                    //update found blasters of all settings instances
                    _config.AllSettings.ToList().ForEach(f => f.FoundBlasters.AddRange(newBlasters.Select(k => new Blaster
                                                                                                                   {
                                                                                                                       Address = k.Address,
                                                                                                                       Name = k.Name,
                                                                                                                       Port = k.Port,
                                                                                                                       MACAddress = k.MACAddress,
                                                                                                                       Platform = k.Platform,
                                                                                                                       IRKeepAlive = k.IRKeepAlive,
                                                                                                                       Variant = k.Platform == "Hashi" ? BlasterVariant.Hashi :
                                                                                                                                    k.Platform == "Portal" ? BlasterVariant.Portal : BlasterVariant.QS1
                                                                                                                   })));
                    // Saved in the background so the dialog opens without waiting for the write.
                    NevoSmart.Instance.SaveConfigurationInBackground();
                    _config.AllSettings.First().FoundBlasters.ForEach(f => Debug.WriteLine(String.Format("Found blaster {0} saved to config.", f)));
                }

                // Returning here means the local IR fallback below runs only when nothing was
                // found.
                ShowIrBridgesFoundDialog(newBlasters, missedBlasters, connectedBlasters);
                return;
            }
            else
            {
                //No blasters found
                if (savedBlasters == null || savedBlasters.Count == 0)
                    ShowNoIrBridgesFoundDialog();
                else //missed blasters
                    ShowIrBridgesFoundDialog(null, savedBlasters.Select(k => new BlasterInfo
                                                                                 {
                                                                                     Address = k.Address,
                                                                                     Name = k.Name,
                                                                                     Port = k.Port,
                                                                                     MACAddress = k.MACAddress,
                                                                                     Platform = k.Platform,
                                                                                     IRKeepAlive = k.IRKeepAlive,
                                                                                 }).ToList(), null);
            }
            // When nothing was found but the device has built-in IR, the room's bridge is dropped
            // and the local blaster is selected.
            if (BlasterManager.Singleton.HasLocalIRBlaster)
            {
                // With no room selected, only the save and SelectIRBlaster run.
                if (_room != null) _room.Blaster = null;
                NevoSmart.Instance.SaveConfigurationInBackground();
                SelectIRBlaster();
            }
        }

        /// <summary>
        /// Detaches the locator handlers, then, under the lock, stops the searching dialog and
        /// shows the no-bridges dialog.
        /// </summary>
        private void OnBridgeLocatorSearchError(Exception ex)
        {
            UnregisterBridgeLocatorEvents();

            lock (_lockObj)
            {
                StopSearchingDialog();

                ShowNoIrBridgesFoundDialog();
            }
        }

        /// <summary>
        /// A search that starts while this view is hidden detaches the handlers and is ignored.
        /// Otherwise UCE imports are paused for the search and the searching dialog appears.
        /// </summary>
        private void OnBridgeLocatorSearchStarted()
        {
            if (!Visible)
            {
                UnregisterBridgeLocatorEvents();
                return;
            }

            UCEActivityImportManager.Instance.Pause();

            ShowSearchingForBridgesDialog();
        }

        private void OnCloseProgramWizard()
        {
            ShowHideProgramSetupGuide(false);
        }

        /// <summary>
        /// When a room is added, the second menu entry is enabled if disabled. Menus with fewer
        /// than two entries are left alone.
        /// </summary>
        private void OnConfigRoomChanged(Configuration.ChangeType change, Room room)
        {
            if (change == Configuration.ChangeType.Add)
                if (_menu != null && _menu.Count > 1)
                    if (!_menu[1].Enabled)
                        _menu[1].Enabled = true;
        }

        /// <summary>
        /// Sorts by each device's Order and gives the same ordered array to both drawers. It then
        /// re-marks the room's default device in the device drawer and saves.
        /// </summary>
        private void OnDeviceListItemsReordered()
        {
            var devices = _deviceList.Devices.OrderBy(f => f.Order).ToArray();
            _deviceDrawer.SetDevices(devices);
            _volumeDrawer.SetDevices(devices);

            if (_room != null && _room.DefaultDevice != null)
                _deviceDrawer.SetSelectedMiniRemoteItem(_room.DefaultDevice);

            SaveInBackground();
        }

        /// <summary>
        /// Only OK applies the dialog's choices. Syncing UCE devices and picking a default device
        /// happen whatever the result was.
        /// </summary>
        private void OnIrBridgesFoundDialogClosed(Popup p)
        {
            if (p.DialogResult == PopupResult.OK)
            {
                var dialog = p as IrBridgesFoundDialog;

                // When the user chose the device's own IR emitter, the current room keeps no
                // bridge; see the check inside the loop and the block after it.
                var localIrSelected = dialog.LocalIRSelected;
                foreach (var bridge in dialog.IrBridges)
                {
                    switch (bridge.Status)
                    {
                        case IrBridgeStatus.Connected:
                        case IrBridgeStatus.Associated:
                            // Bridges without a room are skipped.
                            if (bridge.AssociattedRoom != null)
                            {
                                // Every associated room is updated, except the current room when
                                // local IR was chosen.
                                if (!localIrSelected || _room != bridge.AssociattedRoom)
                                {
                                    // Looks up a saved blaster by MAC, so an existing entry is
                                    // updated in place and keeps its identity in the
                                    // configuration.
                                    Blaster b = _config.FindBlaster(bridge.BlasterInfo.MACAddress);

                                    if (b == null)
                                    {
                                        b = new Blaster
                                        {
                                            Address = bridge.BlasterInfo.Address,
                                            Name = bridge.BlasterInfo.Name,
                                            MACAddress = bridge.BlasterInfo.MACAddress,
                                            Port = bridge.BlasterInfo.Port,
                                            Platform = bridge.BlasterInfo.Platform,
                                            IRKeepAlive = bridge.BlasterInfo.IRKeepAlive,
                                            Variant = bridge.BlasterInfo.Platform == "Hashi" ? BlasterVariant.Hashi : bridge.BlasterInfo.Platform == "Hashi" ? BlasterVariant.Hashi :
                                                        bridge.BlasterInfo.Platform == "Portal" ? BlasterVariant.Portal : BlasterVariant.QS1
                                        };

                                        // A new bridge is registered with BlasterManager as an IP
                                        // blaster, and it is master-reset only when that
                                        // registration returns true.
                                        if (BlasterManager.Singleton.AddIPBlaster(bridge.BlasterInfo.MACAddress, bridge.BlasterInfo.Address, b.Variant, bridge.BlasterInfo.IRKeepAlive))
                                        {
                                            BlasterManager.Singleton.MasterReset(bridge.BlasterInfo.MACAddress);
                                        }
                                    }
                                    else
                                    {
                                        b.Address = bridge.BlasterInfo.Address;
                                        b.Port = bridge.BlasterInfo.Port;
                                        b.Name = bridge.BlasterInfo.Name;
                                        b.MACAddress = bridge.BlasterInfo.MACAddress;
                                        b.Platform = bridge.BlasterInfo.Platform;
                                        b.IRKeepAlive = bridge.BlasterInfo.IRKeepAlive;
                                        // The platform string picks the variant: "Hashi" gives
                                        // Hashi, "Portal" gives Portal, and anything else,
                                        // including null, gives QS1.
                                        b.Variant = bridge.BlasterInfo.Platform == "Hashi" ? BlasterVariant.Hashi :
                                                                bridge.BlasterInfo.Platform == "Hashi" ? BlasterVariant.Hashi :
                                                                bridge.BlasterInfo.Platform == "Portal" ? BlasterVariant.Portal : BlasterVariant.QS1;
                                    }

                                    // Sets the room's blaster and also calls Associate, so both
                                    // the property and the room's association hold the same
                                    // object.
                                    bridge.AssociattedRoom.Blaster = b;
                                    bridge.AssociattedRoom.Associate(b);

                                    if (b.Variant == BlasterVariant.Portal)
                                    {
                                        PortalReady(new BLEPeripheral(b.Name, b.MACAddress));
                                    }

                                    Debug.DebugWriteLine(String.Format("Blaster {0} was associated with room {1}.", bridge.BlasterInfo.Name, bridge.AssociattedRoom.Label));
                                }
                            }
                            break;
                        case IrBridgeStatus.Removed:
                            try
                            {
                                // Removed bridges are matched by Address and Name, not by MAC. The
                                // match is removed from every settings entry, and each room using
                                // that address and name is disassociated.
                                var blasterToRemove = _config.AllSettings.First().FoundBlasters.Find(f => f.Address == bridge.BlasterInfo.Address && f.Name == bridge.BlasterInfo.Name);
                                if (blasterToRemove != null)
                                {
                                    _config.AllSettings.ToList().ForEach(f => f.FoundBlasters.Remove(blasterToRemove));

                                    _config.AllRooms.Where(f => f.Blaster != null && f.Blaster.Address == bridge.BlasterInfo.Address && f.Blaster.Name == bridge.BlasterInfo.Name).ToList().ForEach(f => f.DisassociateBlasters());

                                    Debug.DebugWriteLine(String.Format("Blaster {0} was removed from config.", bridge.BlasterInfo.Name));
                                }
                            }
                            catch (Exception e)
                            {
                                Debug.WriteLine(e.ToString());
                            }

                            break;
                    }
                }


                // Runs after the loop, so it overrides any association the loop made for the
                // current room.
                if (localIrSelected)
                {
                    _room.Blaster = null;
                    _room.DisassociateBlasters();
                }
                // The configuration is saved before SelectIRBlaster applies the result to
                // BlasterManager.
                NevoSmart.Instance.SaveConfigurationInBackground();
                SelectIRBlaster();
            }

            UCEActivityImportManager.Instance.SyncUCEDevices();
            SelectDefaultDevice();
        }

        /// <summary>
        /// Fills in a missing default device for the current room and never replaces an existing
        /// one. Example: [ghosted, TV] picks TV, while [ghosted] picks the ghosted device. An empty
        /// array leaves DefaultDevice null.
        /// </summary>
        public void SelectDefaultDevice()
        {
            if (_room != null && _room.DefaultDevice == null && _room.Devices != null)
            {
                var defaultDevice = _room.Devices.Where(d => !d.IsGhostedDevice).FirstOrDefault();

                if (defaultDevice == null && _room.Devices.Length > 0)
                {
                    _room.DefaultDevice = _room.Devices[0];
                }
                else
                {
                    _room.DefaultDevice = defaultDevice;
                }
            }
        }

        /// <summary>
        /// Subscribed once in Init. It restores the selection indicator, saves only when at least
        /// one button group reports WasEdited, and puts every group back in Default mode.
        /// </summary>
        private void OnKeyEditOverlayClosed(Popup p)
        {
            _controlPanel.CurrentView.ShowSelectedItemIndicator();
            if (_controlPanel.CurrentView.ButtonGroups.Count(f => f.WasEdited) > 0)
            {
                SaveInBackground();
            }
            _controlPanel.CurrentView.ButtonGroups.ForEach(f => f.Mode = ButtonGroupMode.Default);
        }

        /// <summary>
        /// Cancel (the dialog's Try again) opens the IR accessory wizard and returns without any
        /// further change. No, OK (its Demo button; the same value as Yes) and any other result
        /// turn demo mode on and sync UCE devices.
        /// </summary>
        private void OnNoIrBridgesFoundDialogClosed(Popup p)
        {
            // The flag is applied to NevoSmart.Instance.ActiveView rather than to this instance.
            // The DemoMode setter still turns it off on devices with a local IR blaster.
            bool demoMode = true;
            switch (p.DialogResult)
            {
                case PopupResult.Cancel: // Try again -> Scan
                    demoMode = false;
                    ShowHideIRAccessoryWizard(true, false);
                    return;
                case PopupResult.No: // Connect to demo
                    demoMode = true;
                    break;
                case PopupResult.OK: // Ok -> Connect to demo
                    demoMode = true;
                    break;
            }
            if (NevoSmart.Instance.ActiveView != null)
            {
                NevoSmart.Instance.ActiveView.DemoMode = demoMode;

                UCEActivityImportManager.Instance.SyncUCEDevices();
                NevoSmart.Instance.ActiveView.SelectDefaultDevice();
            }
        }

        /// <summary>
        /// Callback passed by OnControlPanelKeyEdit. It runs in addition to OnKeyEditOverlayClosed
        /// and returns all button groups to Default mode.
        /// </summary>
        private void OnOverlayClosed(Popup p)
        {
            _controlPanel.CurrentView.ButtonGroups.ForEach(f => f.Mode = ButtonGroupMode.Default);
        }

        /// <summary>
        /// Detaches itself so that each ShowPopup call adds exactly one handler. It pops the top
        /// entry whichever popup that is, so the stack matches the screen only when popups close in
        /// reverse order of showing.
        /// </summary>
        private void OnPopupClosed(Popup p)
        {
            p.Closed -= OnPopupClosed;

            if (_visibleViews.Count > 0)
            {
                _visibleViews.Pop();
            }

            if (SubControlVisibilityChanged != null)
            {
                SubControlVisibilityChanged(p, false);
            }
        }

        /// <summary>
        /// Finishing, cancelling or closing the program guide wizard all end in
        /// ShowHideProgramSetupGuide(false).
        /// </summary>
        private void OnProgramGuideWizardFinished()
        {
            OnCloseProgramWizard();
        }

        private void OnProgramWizardClosed(com.fentetro.nevo.render.Button sender)
        {
            OnCloseProgramWizard();
        }

        /// <summary>
        /// Reacts to device changes in the selected room. It is attached in OnRoomListIndexSelected
        /// and detached when another room is selected or the view is deactivated.
        /// </summary>
        private void OnRoomDeviceChanged(Configuration.ChangeType change, Device device)
        {
            Debug.DebugWriteLine("NevoSmartAppViewBase.OnRoomDeviceChanged: " + change + " - " + (device != null ? device.Label : "NULL"));
            // On Reload the setup wizard's visibility comes from its view state. The setup buttons
            // show only when the wizard is hidden and the changed device is ghosted.
            if (change == Configuration.ChangeType.Reload)
            {
                bool isVisible = SetupDeviceView.CurrentViewState.isViewCanShow();
                ShowHideSetupWizard(isVisible);

                bool isSetupButtonVisible = false;
                if (device != null)
                    isSetupButtonVisible = !isVisible && device.IsGhostedDevice;

                ShowHideSetupWizardButtons(isSetupButtonVisible);
            }

            // On Modify each device's Order is reset to its array position: [A, B, C] gets 0, 1
            // and 2. The power-input device list is refreshed in both branches.
            if (change == Configuration.ChangeType.Modify)
            {
                for (int i = 0; i < _room.Devices.Length; i++)
                    _room.Devices[i].Order = i;

                SetPowerInputPanelDevices();
            }
            else
            {
                SetPowerInputPanelDevices();
            }
        }

        private void OnRoomListReordered(object sender, EventArgs e)
        {
            NevoSmart.Instance.SaveConfigurationInBackground();
        }

        private void OnRunShortcutClosed(Popup p)
        {
            _shortcutList.ResetSelection();
        }

        private void OnShortcutFinished(object sender, EventArgs e)
        {
            ShowHideShortcutWizard(false);
            _shortcutList.ResetSelection();
        }

        /// <summary>
        /// Three cases. A picked shortcut with recorded events, while nothing is being recorded,
        /// runs in the run dialog. Any other index of 0 or more opens the wizard, in edit mode
        /// unless recording. Otherwise the wizard is hidden. Exceptions are logged.
        /// </summary>
        private void OnShortcutList_IndexSelected(Int32 i)
        {
            try
            {
                SetupShortcutView.CurrentShortcut = _shortcutList.SelectedShortcut;
                if (SetupShortcutView.CurrentShortcut != null
                    && (_shortcutList.SelectedShortcut.Events.Length > 0) && !MasterControl.Instance.IsShortcutRecordingInProgress)
                {
                    SetupShortcutView.CurrentShortcut = null;
                    ShowHideShortcutWizard(false);
                    ShowPopup(_runShortcutDialog, OnRunShortcutClosed);
                    // The dialog is shown before Start, so its stack entry exists while the
                    // shortcut runs.
                    _runShortcutDialog.Start(_shortcutList.SelectedShortcut);
                }
                else if (i >= 0)
                {
                    if (!MasterControl.Instance.IsShortcutRecordingInProgress)
                    {
                        SetupShortcutView.Mode = WizardViewMode.Edit;
                    }
                    ShowHideShortcutWizard(true);
                }
                else if (_room != null)
                {
                    ShowHideShortcutWizard(false);
                    // The self-assignment runs the DefaultDevice setter again for the same device.
                    if (_room.DefaultDevice != null && !string.IsNullOrEmpty(_room.DefaultDevice.CodeSet))
                    {
                        _room.DefaultDevice = _room.DefaultDevice;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Starts recording unless already recording, moves to the Room tab so keys can be
        /// captured, and disables workspace controls that implement IDisableOnMacro.
        /// </summary>
        private void OnShortcutRecordStarted(object sender, EventArgs e)
        {
            if (!MasterControl.Instance.IsShortcutRecordingInProgress)
            {
                MasterControl.Instance.StartShortcutRecording();
            }
            _tabControl.SelectedTabIndex = NevoTabControl.TabIndex.Room;
            DisableWorkspace(true);
        }

        private void OnShortcutRecordStopped(object sender, EventArgs e)
        {
            DisableWorkspace(false);
        }

        private void OnIRAccessoryFinished(object sender, EventArgs e)
        {
            ShowHideIRAccessoryWizard(false, false);
        }

        private void SaveInBackground()
        {
            NevoSmart.Instance.SaveConfigurationInBackground();
        }

        /// <summary>
        /// Sets up SetupManager and BlasterManager for the current room. With no room, or a room
        /// with no bridge on a device without local IR, the selection is cleared and UCE is
        /// disconnected. A room whose bridge has a MAC registers it on a background task. Otherwise
        /// the local IR blaster is used when present.
        /// </summary>
        private void SelectIRBlaster()
        {
            _TimeStarted = DateTime.Now;
            // The timestamp and tab states are refreshed on every call, before any branch.
            _tabControl.UpdateTabStates();

            if (_room != null)
            {
                if (_room.Blaster == null && !BlasterManager.Singleton.HasLocalIRBlaster)
                {
                    // An empty UserId and an empty blaster name clear the previous bridge's
                    // identity.
                    SetupManager.Singleton.UserId = "";
                    BlasterManager.Singleton.SelectBlaster(string.Empty, false);
                    BlasterManager.Singleton.UCEDisconnect();
                }
                else if (_room.Blaster != null && !string.IsNullOrEmpty(_room.Blaster.MACAddress))
                {
                    // Hashi and Portal bridges use one pair of resource ids and every other
                    // variant uses another pair. The ids are passed to GetString unchanged.
                    int productCodeID = _room.Blaster.Variant == BlasterVariant.Hashi || _room.Blaster.Variant == BlasterVariant.Portal ? 2131034123 : 2131034122;
                    int productOEMID = _room.Blaster.Variant == BlasterVariant.Hashi || _room.Blaster.Variant == BlasterVariant.Portal ? 2131034120 : 2131034119;

                    SetupManager.Singleton.ProductCode = NevoResourceManager.GetString(productCodeID);
                    SetupManager.Singleton.OEMId = NevoResourceManager.GetString(productOEMID);
                    SetupManager.Singleton.EncryptionVector = NevoResourceManager.GetString(2131034124);
                    SetupManager.Singleton.UserId = _room.Blaster.MACAddress;
                    // Registration runs off the UI thread. The finally block closes the waiting
                    // dialog on every path, including failures.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            BlasterVariant currentBlasterVariant = BlasterManager.Singleton.CurrentBlasterVariant;
                            // The current blaster name is compared with the room's MAC below to
                            // detect a switch to a different bridge.
                            var currentBlasterMacAddress = BlasterManager.Singleton.CurrentBlasterName;
                            var blasterStatus = false;

                            if (_room.Blaster.Variant == BlasterVariant.Portal)
                            {
                                // Portal bridges are selected by address through the Android path;
                                // other variants are added as IR bridges by MAC, address and
                                // keep-alive.
                                blasterStatus = BlasterManager.Singleton.AndroidSelectPortalBlaster(_room.Blaster.Address);
                            }
                            else
                            {
                                blasterStatus = BlasterManager.Singleton.AddIRBridge(_room.Blaster.MACAddress, _room.Blaster.Address, _room.Blaster.Variant, _room.Blaster.IRKeepAlive);
                            }
                            if (blasterStatus)
                            {
                                // Work is done only when the bridge changed. On first launch, or
                                // when no valid device exists, the bridge is master-reset and the
                                // first-launch flag is cleared. Otherwise the missing binaries for
                                // the variant are fetched.
                                if (currentBlasterMacAddress != _room.Blaster.MACAddress)
                                {
                                    if (NevoSmart.FirstTimeLaunch || _config.HasAnyValidDevice() == false)
                                    {
                                        BlasterManager.Singleton.MasterReset(_room.Blaster.MACAddress);
                                        NevoSmart.FirstTimeLaunch = false;

                                    }
                                    else
                                    {
                                        Thread.Sleep(1000);//On slow device seems we get Null for keyMap -> Delay
                                        NevoSmart.ShowWaitingDialog(true);
                                        ManageBlasterBinaries(_room.Blaster.Variant);
                                    }
                                }
                            }
                            else if (_room.Blaster.Variant == BlasterVariant.Portal &&
                                (DateTime.Now - _TimeStarted).Seconds > 10 || _room.Blaster.Variant != BlasterVariant.Portal)
                            {
                                ShowIRBridgeWarningDialog(true);
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.WriteLine(e.ToString());
                        }
                        finally
                        {
                            NevoSmart.ShowWaitingDialog(false);
                        }
                    });
                }
                else if (BlasterManager.Singleton.HasLocalIRBlaster)
                {
                    // Creates the LOCALIR blaster on first use: a default QS1 blaster at the
                    // loopback address, added to the configuration only if absent. The room then
                    // points at it.
                    if (_room.Blaster == null)
                    {
                        var blaster = _config.FindBlaster("LOCALIR");
                        if (blaster == null)
                        {
                            blaster = new Blaster
                                          {
                                              Address = "127.0.0.1",
                                              Default = true,
                                              Label = "LOCALIR",
                                              Variant = BlasterVariant.QS1
                                          };
                            _config.AddIfNeeded(blaster);
                        }
                        _room.Blaster = blaster;
                    }

                    bool isItSameBlaster = true;

                    var previousVariant = BlasterManager.Singleton.CurrentBlasterVariant;
                    BlasterManager.Singleton.SelectBlaster("LOCALIR", isItSameBlaster);
                    // Binaries are fetched only when the variant differs from the one previously
                    // selected in BlasterManager.
                    if (previousVariant != _room.Blaster.Variant)
                    {
                        ManageBlasterBinaries(_room.Blaster.Variant);
                    }
                    BlasterManager.Singleton.UCEDisconnect();

                    // One device model, detected through DeviceOrientationHelper, gets its own OEM
                    // and product strings; all others share the mini blaster strings.
                    if (DeviceOrientationHelper.IsMotorolaXoom2())
                    {
                        SetupManager.Singleton.OEMId = NevoResourceManager.GetString("OnlineOEMId_Motorola");
                        SetupManager.Singleton.ProductCode = NevoResourceManager.GetString("ProductCode");
                    }
                    else
                    {
                        SetupManager.Singleton.OEMId = NevoResourceManager.GetString("ProductOEMIdMiniQS");
                        SetupManager.Singleton.ProductCode = NevoResourceManager.GetString("ProductCodeMiniIRBlaster");
                    }

                    SetupManager.Singleton.EncryptionVector = NevoResourceManager.GetString(2131034124);
                }
                else
                {
                    BlasterManager.Singleton.UCEDisconnect();
                }
            }
            else
            {
                // With no room, product and encryption strings are still set, so later setup calls
                // have them.
                SetupManager.Singleton.EncryptionVector = NevoResourceManager.GetString(2131034124);
                SetupManager.Singleton.ProductCode = NevoResourceManager.GetString("ProductCode");

                BlasterManager.Singleton.SelectBlaster(string.Empty, false);
                BlasterManager.Singleton.UCEDisconnect();
            }
        }

        /// <summary>
        /// Recording timed out. Recording is cancelled, and a switch to the Shortcuts tab reselects
        /// the shortcut when it has no commands, or clears it otherwise. When already on that tab,
        /// the tab handler is rerun to reset the wizard state.
        /// </summary>
        private void ShortcutTimeout(object sender, EventArgs e)
        {
            MasterControl.Instance.CancelShortcutRecording();

            if (_tabControl.SelectedTabIndex != NevoTabControl.TabIndex.Shortcuts)
            {
                _tabControl.SelectedTabIndex = NevoTabControl.TabIndex.Shortcuts;
                if (SetupShortcutView.CurrentViewState.CurrentShortcut != null
                    && !SetupShortcutView.CurrentViewState.CurrentShortcut.HasCommands)
                {
                    _shortcutList.SelectShortcut(SetupShortcutView.CurrentViewState.CurrentShortcut);
                }
                else
                {
                    _shortcutList.ResetSelection();
                    SetupShortcutView.CurrentViewState.CurrentShortcut = null;
                }

                DisableWorkspace(false);
            }
            else
            {
                _shortcutList.ResetSelection();
                NevoTabControl_TabItemSelectedEvent(NevoTabControl.TabIndex.Shortcuts);
            }
        }

        private void ShowIrBridgesFoundDialog(List<BlasterInfo> newBlasters, List<BlasterInfo> missedBlasters, List<BlasterInfo> connectedBlasters)
        {
            // A new dialog is built for every result. The previous one is detached from
            // DoRoomEdit, so room edits from it no longer reach this view.
            if (_irBridgesFoundDialog != null) _irBridgesFoundDialog.OnRoomEdit -= DoRoomEdit;
            _irBridgesFoundDialog = new IrBridgesFoundDialog(_themes.AppTheme, _config, _location, GetBridges(newBlasters, missedBlasters, connectedBlasters));
            _irBridgesFoundDialog.OnRoomEdit += DoRoomEdit;
            _irBridgesFoundDialog.Closed += OnIrBridgesFoundDialogClosed;
            // Leaving demo mode here happens whatever the user then picks in the dialog.
            DemoMode = false;
            ShowPopup(_irBridgesFoundDialog, null);
        }

        /// <summary>
        /// One dialog instance is reused, and its Closed handler is attached only when it is
        /// created.
        /// </summary>
        private void ShowNoIrBridgesFoundDialog()
        {
            lock (_lockObj)
            {
                if (_noIrBridgesFoundDialog == null)
                {
                    _noIrBridgesFoundDialog = new NoIrBridgesFoundDialog(_themes.AppTheme);
                    _noIrBridgesFoundDialog.Closed += OnNoIrBridgesFoundDialogClosed;
                }

                ShowPopup(_noIrBridgesFoundDialog, null);
            }
        }

        private void ShowSearchingForBridgesDialog()
        {
            lock (_lockObj)
            {
                ShowSearchingDialog(NevoResourceManager.GetString("SarchingForBridgesDialogText"));
            }
        }

        /// <summary>
        /// Checks the first non-ghosted device. A non-empty keymap from BlasterManager clears the
        /// error flag and the warning icon; otherwise the warning is forced. A room with no
        /// devices, or only ghosted ones, is left alone.
        /// </summary>
        public void CheckIRBridgeStatus()
        {
            if (_room != null && _room.Devices != null)
            {
                var device = _room.Devices.FirstOrDefault(d => !d.IsGhostedDevice);

                if (device != null)
                {
                    var keyMap = BlasterManager.Singleton.GetKeyMap(device.CodeSet);

                    if (keyMap != null && keyMap.Length > 0)
                    {
                        _needShowIRBridgeError = false;
                        _tabControl.EnableWarningIcon = false;
                    }
                    else
                    {
                        ShowIRBridgeWarningDialog(true);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the Wi-Fi dialog when the online probe fails, and returns the probe result to the
        /// caller.
        /// </summary>
        public bool CheckInternet()
        {
            bool bRes = QsOnlineManager.Instance.IsOnlineAvailable("google.com");
            if (!bRes)
            {
                ShowWifiDialog();
            }
            return bRes;
        }

        public void ShowWifiDialog()
        {
            lock (_lockObj)
            {
                if (_turnOnWifiDialog == null)
                {
                    _turnOnWifiDialog = new TurnOnWiFiDialog(_themes.AppTheme);
                }

                ShowPopup(_turnOnWifiDialog, null);
            }
        }

        /// <summary>
        /// At most one warning dialog exists at a time. While it is open, further calls do nothing
        /// and the flag stays set. The MAC shown is empty when the room has no blaster. With no
        /// room nothing happens, even when forced.
        /// </summary>
        public void ShowIRBridgeWarningDialog(bool force)
        {
            string mac = String.Empty;

            if (_room != null)
            {
                if (_needShowIRBridgeError || force)
                {
                    lock (_lockObj)
                    {
                        if (_IRBridgeWarningDialog == null)
                        {
                            if (_room.Blaster != null)
                            {
                                mac = _room.Blaster.MACAddress;
                            }

                            _IRBridgeWarningDialog = new IRBridgeWarningDialog(_themes.AppTheme);
                            _IRBridgeWarningDialog.ShowError(mac);
                            _IRBridgeWarningDialog.Closed += IrBridgeWarningDialog_Closed;

                            ShowPopup(_IRBridgeWarningDialog, null);

                            _needShowIRBridgeError = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clearing the field under the lock allows the next ShowIRBridgeWarningDialog call to
        /// create a new dialog.
        /// </summary>
        void IrBridgeWarningDialog_Closed(Popup p)
        {
            lock (_lockObj)
            {
                if (_IRBridgeWarningDialog != null)
                {
                    _IRBridgeWarningDialog.Closed -= IrBridgeWarningDialog_Closed;
                    _IRBridgeWarningDialog = null;
                }
            }
        }

        private void IRAccessoryWizardClosed()
        {
            ShowHideIRAccessoryWizard(false, false);
        }

        /// <summary>
        /// Hides the main view while a wizard is visible and restores it when the wizard hides.
        /// Hiding pops the top stack entry whenever the stack is non-empty, even if that entry is
        /// another view, and DisplayMainView runs even when wizardView is null.
        /// </summary>
        private void ShowWizard(Drawable wizardView, Boolean isVisible)
        {
            DisplayMainView(!isVisible);

            if (wizardView != null)
            {
                wizardView.Visible = isVisible;

                if (isVisible)
                {
                    _visibleViews.Push(wizardView);
                }
                else
                {
                    if (_visibleViews.Count > 0)
                    {
                        _visibleViews.Pop();
                    }
                }
            }
        }

        /// <summary>
        /// After the tour, the main view comes back only if the Room tab is selected.
        /// </summary>
        private void TurnWizardController_OnTurnFinished()
        {
            if (_tabControl.SelectedTabIndex == NevoTabControl.TabIndex.Room)
                DisplayMainView(true);
        }

        private void _aboutWindow_OnTourShowClick()
        {
            ShowHideTourWizard(true);
        }

        #region protected methods

        /// <summary>
        /// Paints a full-size dark fill first, then places the content background directly below
        /// the header.
        /// </summary>
        protected void AddBackground(NevoTheme theme)
        {
            var background = new Shape(Width, Height, ShapeType.FillRectangle, Color.FromArgb(34, 34, 34));
            Add(0, 0, background);
            AddContentBackground(theme);
            Add(0, TopHeight, _contentBg);
        }

        /// <summary>
        /// The content strip takes a third of the space below the header in landscape and half in
        /// portrait. Example: 1280x800 gives (800 - 60) / 3 = 246. 1024x600 gives 540 / 3 = 180,
        /// which is under 200, so it becomes 245 and content is hidden. 800x1280 gives 1220 / 2 =
        /// 610.
        /// </summary>
        protected void AddContentBackground(NevoTheme theme)
        {
            int Ch = Height - TopHeight;

            if (Width > Height)
                Ch = Ch / 3;
            else
                Ch = Ch / 2;

            if (Ch < 200)
            {
                Ch = 245;
                _hideContent = true;
            }

            _contentBg = theme.CreateContentBackground(Width, Ch,
                                                       Color.FromArgb(146, 146, 146));
        }

        /// <summary>
        /// Needs both drawers, which InternalInit adds first. Example: Width 1280 with a 40-pixel
        /// handle and 60 visible pixels of volume drawer gives 1180. The same value is passed for
        /// width and height, and screens at least 1200 pixels tall keep 30 pixels free at the
        /// bottom.
        /// </summary>
        protected virtual void AddControlPanel(ThemeManager themes)
        {
            int controlPanelWidth = Width - _deviceDrawer.HandleWidth - _volumeDrawer.VisibleWidth;
            int bottomOffset = 0;
            if (Height >= 1200)
                bottomOffset = 30;
            int elementGap = themes.AppTheme.GetHeight(NevoTheme.Elements.Control);

            SetControlPanelView(new ControlPanel(themes, controlPanelWidth, controlPanelWidth, elementGap));

            // Insert reads _controlPanel.CurrentView right after SetControlPanelView, places it at
            // child index 3, and bottom-aligns it.
            Insert(_deviceDrawer.HandleWidth, Height - _controlPanel.CurrentView.Height - bottomOffset, _controlPanel.CurrentView,
                   3);
        }

        protected virtual void AddDeviceDrawer(ThemeManager themes)
        {
            _deviceDrawer = new DeviceDrawerView(themes, BlasterManager.Singleton);

            // Align in the center of the screen vertically
            AddControl(_deviceDrawer, Alignment.Center, Alignment.Left, 0, 0, 0);
            // The 30-pixel lift matches the control panel's bottom offset on tall screens.
            if (Height >= 1200) _deviceDrawer.Y -= 30;
            if (_isDeviceDrawerOpen)
            {
                _deviceDrawer.Open(0);
            }
        }

        /// <summary>
        /// Needs _deviceList, so it runs after AddDeviceList. The popup only opens through
        /// OnDeviceDrawerPowerInputButtonClicked.
        /// </summary>
        protected virtual void AddPowerInputPanel(ThemeManager themes)
        {
            _deviceList.PowerInputButtonClicked += OnDeviceDrawerPowerInputButtonClicked;
            _powerInputPopup = new FENTETRO.Nevo.Controls.PowerInputPanel.PowerInputPopup(themes, BlasterManager.Singleton);
        }

        protected void HandleDeviceEdit(Device device)
        {
            SetupDeviceView.OnEditDeviceSelected(device);
            ShowHideSetupWizard(true);
        }

        /// <summary>
        /// A RoomDeviceListMenu is moved so its right edge sits 20 pixels left of the menu.
        /// </summary>
        protected void HandleDeviceIndexSelected(Int32 i)
        {
            if (_deviceList is RoomDeviceListMenu)
            {
                _deviceList.X = _menu.X - 20 - _deviceList.Width;
            }
        }

        protected void Handle_deviceListEditLabelSelected(Device device)
        {
            SetupDeviceView.OnDeviceLabelEditOrRemoteCustomizationSelected(device, false);
            ShowHideSetupWizard(true);
        }

        /// <summary>
        /// The call order matters. The tab control needs the logo and menu, list events need the
        /// lists, and the control panel needs both drawers. Singleton events are detached before
        /// being attached, so running this again adds no second handler.
        /// </summary>
        protected void InternalInit()
        {
            // A fresh stack and Clear() mean a rebuild starts with no visible popups or wizards
            // recorded.
            _visibleViews = new Stack<Drawable>();
            Clear();
            AddBackground(_themes.AppTheme);
            AddMenuAbout();
            AddMenu();
            AddTabControl();
            AddDeviceList();
            AddShortcutList();
            _shortcutList.IndexSelected += OnShortcutList_IndexSelected;
            _shortcutList.DeleteShortcut += SetupShortcutView.OnDeleteShortcut;
            _shortcutList.ShortcutEdit += EditShortcut;
            _deviceList.IndexSelected += HandleDeviceIndexSelected;
            _deviceList.DeviceEdit += HandleDeviceEdit;
            _deviceList.EditDeviceLabel += Handle_deviceListEditLabelSelected;
            _deviceList.ItemsReordered += OnDeviceListItemsReordered;
            AddDeviceDrawer(_themes);
            AddPowerInputPanel(_themes);
            AddVolumeDrawer(_themes);
            AddControlPanel(_themes);
            AddChannelGuidePanel();

            NevoSmart.Instance.AppResumedPausedEvent -= NevoSmartAppResumedPausedEvent;
            NevoSmart.Instance.AppResumedPausedEvent += NevoSmartAppResumedPausedEvent;

            NevoSmart.Instance.IRBridgeErrorStatusEvent -= IRBridgeErrorStatusEvent;
            NevoSmart.Instance.IRBridgeErrorStatusEvent += IRBridgeErrorStatusEvent;

            UCEActivityImportManager.Instance.HomeActivitiesAvailable -= HomeActivitiesAvailable;
            UCEActivityImportManager.Instance.HomeActivitiesAvailable += HomeActivitiesAvailable;

            _runShortcutDialog = RunShortcutDialog.Singleton;
        }  
        /// <summary>
        /// Only records that the warning is needed and never shows the dialog here.
        /// ShowIRBridgeWarningDialog reads the flag later. On an error the flag is set unless the
        /// room suppresses errors while its suppression matches the warning icon, and both icon and
        /// suppression are then cleared.
        /// </summary>
        void IRBridgeErrorStatusEvent(bool error)
        {
            _needShowIRBridgeError = false;
            if (error)
            {
                if (_room != null)
                {
                    if (!_room.DontShowIRBridgeError || (_room.DontShowIRBridgeError != TabControl.EnableWarningIcon))
                    {
                        TabControl.EnableWarningIcon = false;
                        _room.DontShowIRBridgeError = false;
                        _needShowIRBridgeError = true;
                    }
                }
            }
            else
            {
                _needShowIRBridgeError = false;
                if (_room != null)
                {
                    _room.DontShowIRBridgeError = false;
                }
                TabControl.EnableWarningIcon = false;
            }
        }

        // Virtual - so NevoSmartAppView may override
        protected virtual void NevoSmartAppResumedPausedEvent(bool b)
        {
            // true resumes UCE activity import and false pauses it. InternalInit attaches this and
            // Deactivated detaches it.
            if (b)
            {
                UCEActivityImportManager.Instance.Resume();
            }
            else
            {
                UCEActivityImportManager.Instance.Pause();
            }
        }

        /// <summary>
        /// Pops one stack entry, takes the edited room's index from the old list, and rebuilds the
        /// list. AddRoomList carries that index over, falling back to 0 when it is out of range. A
        /// newly added room also has its default device saved and is offered to an open bridges
        /// dialog.
        /// </summary>
        protected void OnRoomEditFinished(object sender, EventArgs args)
        {
            _visibleViews.Pop();
            var roomDialog = (RoomEditDialog)sender;

            _roomList.SelectedIndex = _roomList.IndexOf(roomDialog.Room);

            AddRoomList();

            if (roomDialog.WizardMode == RoomEditDialog.Mode.Add)
            {
                AppSettings.Instance.SetDefaultDevice(roomDialog.Room.RegistrationNumber, roomDialog.Room.DefaultDevice);
                if (_irBridgesFoundDialog != null)
                {
                    _irBridgesFoundDialog.AddRoom(roomDialog.Room);
                }
            }

            // Selecting the room runs the full selection path, so blaster, views and guide follow
            // the edited room.
            SelectRoom(roomDialog.Room);

            if (_tabControl.SelectedTabIndex != NevoTabControl.TabIndex.Room)
            {
                _tabControl.SelectedTabIndex = NevoTabControl.TabIndex.Room;
            }
            roomDialog.ClearDialog();
        }

        /// <summary>
        /// Use this method to call methods when the application becomes active again
        /// </summary>
        public void Activated()
        {
            // Brings UCE devices back in sync whenever the application becomes active.
            UCEActivityImportManager.Instance.SyncUCEDevices();
        }

        /// <summary>
        /// Attaches the close, cancel and finish events to the handlers that hide the wizard, and
        /// docks the wizard on the left. Nothing is done when the controller is null.
        /// </summary>
        public void AddProgramGuideSetupView()
        {
            if (ProgramGuideWizardView != null)
            {
                ProgramGuideWizardView.CurrentView.CloseButtonClicked += OnProgramWizardClosed;
                ProgramGuideWizardView.CurrentView.OnCancel += OnCloseProgramWizard;
                ProgramGuideWizardView.CurrentView.OnFinish += OnProgramGuideWizardFinished;
                AddControl(ProgramGuideWizardView.CurrentView as Panel, Alignment.Left, Alignment.Center, 0, 0, 0);
            }
        }

        /// <summary>
        /// removes roomList and adds a new one consistent with state
        /// </summary>
        public void AddRoomList()
        {
            // prevIndex carries the old selection into the rebuilt list. It stays 0 when no list
            // existed before.
            var prevIndex = 0;
            var isFirstCreation = false;
            if (_roomList != null)
            {
                _roomList.ShowDropDown(false);
                prevIndex = _roomList.SelectedIndex;
                // Handlers are detached from the old list before it is removed, so it no longer
                // raises selection, edit or delete events into this view.
                _roomList.IndexSelected -= OnRoomListIndexSelected;
                _roomList.OnRoomEdit -= DoRoomEdit;
                _roomList.OnRoomDelete -= DoRoomDelete;
                Remove(_roomList);
            }
            else
            {
                isFirstCreation = true;
            }

            // use the AppTheme theme because the MainMenu uses this theme
            _roomList = new RoomListMenu(_location.Rooms, _themes.AppTheme, true);
            _roomList.IndexSelected += OnRoomListIndexSelected;
            _roomList.OnRoomEdit += DoRoomEdit;
            _roomList.OnRoomDelete += DoRoomDelete;
            _roomList.OnRoomListSorted += OnRoomListReordered;

            if (RoomListRecreated != null)
            {
                RoomListRecreated(this, EventArgs.Empty);
            }

            // The arrow point is given relative to the list's own Y.
            _roomList.SetArrowPosition(new Point(0, _arrowYPosition - _roomList.Y));

            // On the first build the stored default room decides the initial selection instead of
            // index 0.
            if (isFirstCreation)
            {
                var defaultRoom = AppSettings.Instance.GetDefaultRoom(_config);
                if (defaultRoom != null)
                {
                    prevIndex = _roomList.IndexOf(defaultRoom);
                    var defaultDevice = AppSettings.Instance.GetDefaultDevice(_config, defaultRoom.RegistrationNumber);
                    var viewController = NevoSmart.Instance.NevoSmartAppViewController;
                    // A default device is chosen only when none is stored, no wizard is visible,
                    // the room has none of its own, and the room has devices. The first device is
                    // then used and written to both the room and AppSettings.
                    if (defaultDevice == null && viewController != null && !viewController.IsWizardvisible &&
                        defaultRoom.DefaultDevice == null && defaultRoom.Devices != null && defaultRoom.Devices.Length > 0)
                    {
                        defaultDevice = defaultRoom.DefaultDevice = defaultRoom.Devices[0];
                    }
                    AppSettings.Instance.SetDefaultDevice(defaultRoom.RegistrationNumber, defaultDevice);
                }
            }

            // Example: three rooms with prevIndex 5 select index 0.
            if (prevIndex >= _roomList.Count) prevIndex = 0;

            // Only the index is set here; selection handlers run when a caller fires them, as
            // SelectRoom does.
            _roomList.SelectedIndex = prevIndex;

            if (_tabControl != null)
            {
                _tabControl.RoomMenu = _roomList;
            }
        }

        /// <summary>
        /// The wizard overlay must exist before it is handed to the controller. The wizard starts
        /// visible only if its view was already visible and the location has at least one room.
        /// </summary>
        public void AddSetupDeviceView(ThemeManager themes)
        {
            AddDeviceWizardOverlay();

            SetupDeviceView.Overlay = _setupWizardOverlay;
            SetupDeviceView.UpdateViewState(SetupDeviceView.CurrentView);

            // A new lambda is attached on each call; it opens the setup wizard when a ghosted
            // device is clicked.
            SetupDeviceView.AddGhostedDeviceClicked += () => ShowHideSetupWizard(true);

            ShowHideSetupWizard(SetupDeviceView.CurrentView.Visible && _location.Rooms.Any());
            Add(0, 0, SetupDeviceView.CurrentView as Panel);
        }

        /// <summary>
        /// Restores the wizard's saved visibility, docks it on the left, and routes record start,
        /// stop and finish to this view.
        /// </summary>
        public void AddSetupShortcutView()
        {
            SetupShortcutView.UpdateViewState(SetupShortcutView.CurrentView);
            ShowHideShortcutWizard(SetupShortcutView.CurrentView.Visible);
            AddControl(SetupShortcutView.CurrentView as Panel, Alignment.Left, Alignment.Center, 0, 0, 0);
            SetupShortcutView.CurrentView.onStart += OnShortcutRecordStarted;
            SetupShortcutView.CurrentView.onStop += OnShortcutRecordStopped;
            SetupShortcutView.CurrentView.onFinish += OnShortcutFinished;

        }

        /// <summary>
        /// The IR accessory wizard always starts hidden.
        /// </summary>
        public void AddIRAccessoryWizardView()
        {
            IRAccessoryView.UpdateViewState(IRAccessoryView.CurrentView);
            ShowHideIRAccessoryWizard(false, false);
            Add(0, 0, IRAccessoryView.CurrentView as Panel);
            IRAccessoryView.IRAccessoryWizardClosed += IRAccessoryWizardClosed;
        }

        /// <summary>
        /// Shuts transient UI down when the app goes to the background: the waiting dialog,
        /// shortcut recording, a focused popup and the child views. AppResumedPausedEvent is
        /// attached again only by InternalInit, and the room handler only by the next room
        /// selection.
        /// </summary>
        public override void Deactivated()
        {
            NevoSmart.ShowWaitingDialog(false);
            NevoSmart.Instance.ActiveView.TabControl.StopRecordingShortcut();
            //Needed to avoid the scenario where the app restarts due to low memory
            if (_focusedControl != null && _focusedControl is Popup)
            {
                _focusedControl.Visible = false;
                _focusedControl = null;
            }

            _deviceList.Deactivated();
            _deviceDrawer.Deactivated();
            _volumeDrawer.Deactivated();

            // The run-shortcut dialog is deactivated only while a shortcut is executing.
            if (_runShortcutDialog != null && RunShortcutManager.Singleton.IsExecuting)
            {
                _runShortcutDialog.Deactivated();
            }

            _chanGuideView.Deactivated();
            _controlPanel.CurrentView.Deactivated();

            NevoSmart.Instance.AppResumedPausedEvent -= NevoSmartAppResumedPausedEvent;

            if (_room != null)
            {
                _room.DeviceChanged -= OnRoomDeviceChanged;
            }
        }

        /// <summary>
        /// The room list is closed first and the dialog is then shown as a popup. The image and
        /// name are prefilled only for a non-null room when initDialog is true; otherwise the
        /// dialog keeps its previous fields.
        /// </summary>
        public void DoRoomEdit(Room target, Boolean initDialog)
        {
            _roomList.ShowDropDown(false);

            _roomDialog.Room = target;

            if (target != null && initDialog)
            {
                _roomDialog.SetImage(_themes.AppTheme.GetRoomEnumIcon(target.Icon));
                _roomDialog.SetRoomName(target.Label);
            }
            ShowPopup(_roomDialog, DoRoomEditCallBack);
        }

        /// <summary>
        /// Clears the blaster selection by selecting an empty name, then, when
        /// ShowIRWizardAfterEdit is set, opens the IR accessory wizard on the active view.
        /// </summary>
        public void DoRoomEditCallBack(Popup p)
        {
            BlasterManager.Singleton.SelectBlaster(string.Empty, false);
            if (ShowIRWizardAfterEdit)
            {
                NevoSmart.Instance.ActiveView.ShowHideIRAccessoryWizard(true, true);
            }
        }

        /// <summary>
        /// Back navigation. An open volume drawer is closed first. The top stack entry then
        /// decides: a wizard steps back, a popup closes with No (its Closed handler pops the
        /// stack), and a settings page steps back. Any other top does nothing.
        /// </summary>
        public void GoBack()
        {
            if (_volumeDrawer.IsOpen)
            {
                _volumeDrawer.Close();
            }

            if (_visibleViews == null || _visibleViews.Count == 0) return;

            if (CurrentVisibleView is IWizardViewBase)
            {
                (CurrentVisibleView as IWizardViewBase).GoBack();
                return;
            }

            if (CurrentVisibleView is Popup)
            {
                (CurrentVisibleView as Popup)?.Close(PopupResult.No);
                return;
            }

            if (CurrentVisibleView is SettingsPageBase)
            {
                (CurrentVisibleView as SettingsPageBase).GoBack();
                return;
            }
        }

        /// <summary>
        /// Every touch-down may close the volume drawer before the normal panel handling runs.
        /// </summary>
        public override Boolean HandleDown(Int32 x, Int32 y)
        {
            CloseDrawersIfOutsideSelected(x, y);
            return base.HandleDown(x, y);
        }

        /// <summary>
        /// Second setup phase after construction. It needs the controls from InternalInit and the
        /// controllers from NevoSmart.Instance. The room list comes first because DoRoomEdit and
        /// the final selection use it. The key-edit overlay needs the device list and the control
        /// panel view.
        /// </summary>
        public void Init(ThemeManager themes, int width, int height)
        {
            AddRoomList();
            _controlPanel.CurrentView.KeyEdit += OnControlPanelKeyEdit;
            _deviceDrawer.OnKeyEdit += OnKeyEdit;
            // Both handlers run on a drawer key edit: the tab switches to Room and the control
            // panel enters key editing.
            _deviceDrawer.OnKeyEdit += _controlPanel.CurrentView.DoKeyEdit;
            _roomDialog = new RoomEditDialog(_themes, _config);
            _roomDialog.OnRoomEditFinished += OnRoomEditFinished;

            AddSetupDeviceView(_themes);
            AddSetupShortcutView();
            AddIRAccessoryWizardView();
            AddProgramGuideSetupView();
            _warningDialog = new WarningPopupDialog(_themes.AppTheme);
            _helpWindow = new FENTETRO.Nevo.Controls.Help.HelpWindow(_themes);
            _aboutWindow = new AboutWindow(_themes);
            _aboutWindow.OnTourShowClick += _aboutWindow_OnTourShowClick;

            _keyEditOverlay = new KeyEditOverlay(_themes.AppTheme, _deviceList, _controlPanel.CurrentView, this, Width, Height);
            _keyEditOverlay.Closed += OnKeyEditOverlayClosed;

            // A negative selected index becomes 0. The setup wizard gets the room only when it has
            // none yet.
            OnRoomListIndexSelected((_roomList.SelectedIndex < 0 ? 0 : _roomList.SelectedIndex), SetupDeviceView.Room == null);
            SetupShortcutView.CurrentView.OnRecordTimeout += ShortcutTimeout;
        }

        /// <summary>
        /// Switches lists, guide and wizards for the chosen tab, then prepares the menu for it. On
        /// small screens content is hidden, and the ChannelGuide branch reads _room without a null
        /// check.
        /// </summary>
        public void NevoTabControl_TabItemSelectedEvent(NevoTabControl.TabIndex index)
        {
            // && binds before ||, so one device model, or any screen under 700 pixels tall, hides
            // content. The flag stays set afterwards.
            if (SystemInfo.Model == "Kindle Fire" && SystemInfo.Manufacturer == "Amazon" || Height < 700)
            {
                _hideContent = true;
            }
            switch (index)
            {
                case NevoTabControl.TabIndex.Room:
                    _contentBg.Visible = !_hideContent;
                    _deviceList.Visible = !_hideContent;
                    _shortcutList.Visible = false;
                    if (SubControlVisibilityChanged != null)
                    {
                        SubControlVisibilityChanged(_shortcutList as Drawable, false);
                    }
                    _channelGuidePanel.Visible = false;
                    _initialEPGView.Visible = false;
                    ShowHideSetupWizard(false);
                    // show setup button if default device is ghosted
                    ShowHideSetupWizardButtons(_room != null && _room.DefaultDevice != null &&
                        _room.DefaultDevice.IsGhostedDevice);
                    ShowHideShortcutWizard(false);
                    break;
                case NevoTabControl.TabIndex.Shortcuts:
                    _contentBg.Visible = !_hideContent;
                    _deviceList.Visible = false;
                    _shortcutList.Visible = !_hideContent;
                    NevoSmart.Instance.NevoSmartAppViewController.ShortcutListVisible = !_hideContent;
                    _channelGuidePanel.Visible = false;
                    _initialEPGView.Visible = false;
                    ShowHideSetupWizard(false);
                    ShowHideSetupWizardButtons(false);

                    // With content hidden, the main view is hidden too, leaving the shortcut
                    // wizard area.
                    if (_hideContent)
                    {
                        DisplayMainView(false);
                    }
                    else
                    {
                        // show shortcut panel, so we need select an valid device for guide
                        _deviceList.SelectValidDevice();
                    }
                    // A recording in progress keeps the wizard open on its current shortcut.
                    if (MasterControl.Instance.IsShortcutRecordingInProgress)
                    {
                        _shortcutList.SelectShortcut(SetupShortcutView.CurrentShortcut);
                        ShowHideShortcutWizard(true);
                    }
                    else
                    {
                        ShowHideShortcutWizard(false);
                    }
                    break;
                case NevoTabControl.TabIndex.ChannelGuide:
                    _contentBg.Visible = false;

                    _channelGuidePanel.Visible = false;
                    _initialEPGView.Visible = false;
                    ShowHideSetupWizard(false);
                    ShowHideSetupWizardButtons(false);
                    ShowHideShortcutWizard(false);

                    // We must select a valid device to display, because channel guide needs in this
                    _deviceList.SelectValidDevice();

                    // A room without guide settings shows the initial guide view on the content
                    // background instead of the guide panel.
                    if (!_room.HasValidGuideSettings)
                    {
                        _contentBg.Visible = true;
                        _initialEPGView.Visible = true;
                    }
                    else
                    {
                        _channelGuidePanel.Visible = true;
                    }

                    _deviceList.Visible = false;
                    _shortcutList.Visible = false;
                    SubControlVisibilityChanged(_shortcutList as Drawable, false);

                    break;
            }

            _menu.PrepareMenuFor(index, _room);
        }

        /// <summary>
        /// Enters key editing: the selected device stays in view, the volume drawer closes, and all
        /// button groups switch to Edit mode. When the overlay closes, OnOverlayClosed and the
        /// overlay's own Closed handler both run.
        /// </summary>
        public void OnControlPanelKeyEdit()
        {
            _deviceList.EnsureSelectedDeviceVisible();
            _volumeDrawer.Close();
            _controlPanel.CurrentView.ButtonGroups.ForEach(f => f.Mode = ButtonGroupMode.Edit);
            _keyEditOverlay.Visible = true;
            _controlPanel.CurrentView.HideSelectedItemIndicator();
            ShowPopup(_keyEditOverlay, OnOverlayClosed);
        }

        public void OnDeviceDrawerPowerInputButtonClicked()
        {
            // The popup opens only when at least one device with a codeset is listed.
            if (_powerInputPopup.Devices != null && _powerInputPopup.Devices.Count() > 0)
            {
                CurrentVisibleView = _powerInputPopup;

                ShowPopup(_powerInputPopup, null);
                if (SubControlVisibilityChanged != null)
                {
                    SubControlVisibilityChanged(_powerInputPopup, true);
                }
            }
        }

        /// <summary>
        /// A key edit started from the device drawer always brings the Room tab forward.
        /// </summary>
        public void OnKeyEdit(object sender, int pageIndex)
        {
            if (SelectedTab != NevoTabControl.TabIndex.Room)
            {
                SelectedTab = NevoTabControl.TabIndex.Room;
            }
        }

        /// <summary>
        /// Menu entries either act at once or leave a dialog that is shown at the end under the
        /// lock. Entries that talk to the Portal run on new threads so the menu returns at once.
        /// The pressed highlight of the chosen entry is released first.
        /// </summary>
        public void OnMenuIndexSelected(Int32 i)
        {
            DialogBox dialog = null;
            if (i >= 0 && i < _menu.Count)
            {
                (_menu[i] as Button).IsPressed = false;
            }
            var option = _menu.SelectedOption;
            Debug.DebugWriteLine("Menu selected: " + option + " - " + i);
            switch (option)
            {
                case MainMenu.MenuOption.AddDevice:
                    if (_room != null)
                    {
                        // At the device limit a warning with the limit is shown instead. Below it
                        // the default device is cleared before the wizard opens, so the new device
                        // can become the default.
                        if (_room.Devices.Length < ConfigConstants.MaxRoomDeviceCount)
                        {
                            AppSettings.Instance.SetDefaultDevice(_room.RegistrationNumber, null);
                            _room.DefaultDevice = null;
                            SetupDeviceView.InitControllerForAddDeviceFromMenu();
                            ShowHideSetupWizard(true);
                        }
                        else
                        {
                            _warningDialog.SetWarningMessage(String.Format(NevoResourceManager.GetString("Dlg_ReachDeviceLimit"), ConfigConstants.MaxRoomDeviceCount));
                            dialog = _warningDialog;
                        }
                    }
                    break;
                case MainMenu.MenuOption.AddShortcut:
                    SetupShortcutView.CancelWizard();
                    _shortcutList.ResetSelection();
                    SetupShortcutView.CurrentShortcut = null;
                    SetupShortcutView.Mode = WizardViewMode.Add;
                    ShowHideShortcutWizard(true);
                    break;
                case MainMenu.MenuOption.Settings:
                    // Show is called on the settings dialog, and because dialog is then non-null
                    // it is also passed to ShowPopup below.
                    dialog = _settingsDialog.CurrentView as SettingsDialog;
                    (dialog as SettingsDialog).Show();
                    break;

                case MainMenu.MenuOption.ScanIRBridge:
                    ScanIRBridges();
                    break;

                case MainMenu.MenuOption.EditPortal:
                    Thread edit_portal_thread = new Thread(() =>
                    {
                        edit_portal();
                    });

                    edit_portal_thread.Start();
                    break;

                // Explicit UCE device sync
                case MainMenu.MenuOption.ScanUCE:
                    UCEActivityImportManager.Instance.SyncUCEDevices();
                    break;

                case MainMenu.MenuOption.Help:
                    // The built-in help address is used unless the first settings entry's region
                    // is CA, in which case the address comes from resources.
                    ConfigSettings[] settings = MasterControl.Instance.Configuration.AllSettings;
                    String HelpUrl = "http://help.example/nevo";
                    if (settings != null && settings.Any())
                    if (settings[0].Region == Regions.CA)
                        HelpUrl = NevoStringManager.GetResourceString("HelpURL");
                    UrlHelper.OpenUrlInBrowser(HelpUrl);

                    break;
                case MainMenu.MenuOption.About:
                    ShowAboutDialog();
                    break;
                case MainMenu.MenuOption.EditPage:
                    if (_controlPanel != null && _controlPanel.CurrentView != null)
                    {
                        _controlPanel.CurrentView.DoKeyEdit(_deviceDrawer, 0);
                    }
                    break;
                case MainMenu.MenuOption.ScanBLE:
                    ShowHideIRAccessoryWizard(true, false);
                    break;

                case MainMenu.MenuOption.OTAPortal:
                    Thread OTA_Portal_Thread = new Thread(() =>
                    {
                        CheckForPortalUpdate(true);
                    });

                    OTA_Portal_Thread.Start();
                    break;

                case MainMenu.MenuOption.VolumeLock:
                    _volumeDrawer.Open();
                    break;
            }
            // The arrow is placed again after every selection, at the same offset rule as the room
            // list.
            _menu.SetArrowPosition(new Point(0, _arrowYPosition - _menu.Y));
            if (dialog == null) return;

            lock (_lockObj)
            {
                ShowPopup(dialog, null);
            }
        }

        /// <summary>
        /// Reads the Portal's release version, and returns silently when it is empty or not an
        /// integer. Versions below 6 are updated over the air, and 6 or above only report up to
        /// date when asked. Example: "5" updates, "6" reports, "v6" returns. Called on a worker
        /// thread from the menu.
        /// </summary>
        public void CheckForPortalUpdate(Boolean ShowUpToDateDialog)
        {
            String release_version = BlasterManager.Singleton.GetReleaseVersion();
            int release = 0;
            if (String.IsNullOrEmpty(release_version) ||
                !int.TryParse(release_version, out release))
            {
                Debug.WriteLine("GetReaseVersion returns NULL or Empty");
                return;
            }

            Debug.WriteLine("ReleaseVersion: " + release_version + "v = " + release);
            if (release < 6)
            {
                String msg = NevoResourceManager.GetString("Portal_PleaseWaitWhileUpdating");
                Boolean result = false;
                // The idle lock is disabled for the whole update and enabled again after the
                // result is shown.
                SystemInfo.DisableIdleLock();

                new Thread(() =>
                {
                    ShowSearchingDialog(msg);
                }).Start();

                // The bundled firmware asset is read and its FCS16 computed before sending.
                Byte[] release_file = NevoResourceManager.Singleton.ReadAssetsFile("X12.enc");
                PortalBlaster.CalculateFCS16(release_file, 0, (UInt32)release_file.Length);

                // The Update is going to kill the device, so lets move that to a thread.
                Thread t = new Thread(() =>
                {
                    result = BlasterManager.Singleton.SendOTA(release_file);
                });

                t.Start();
                // Join blocks this thread until SendOTA returns, so result is read only after it
                // was set.
                t.Join();

                StopSearchingDialog();

                if (result == true)
                {
                    // Any non-null value marks the update as pending completion for PortalReady.
                    Waiting_for_portal = "asdf";
                }
                String result_str = NevoResourceManager.GetString(result ? "Portal_UpdateSuccessful" : "Portal_UpdateUnsuccessful");

                // portal_messagebox gets the box only if this call created the shared message box;
                // otherwise the out value leaves it null.
                ShowErrorMessageBox(result_str, out portal_messagebox);
                SystemInfo.EnableIdleLock();
            }
            else
            {
                if (ShowUpToDateDialog)
                {
                    String result_str = NevoResourceManager.GetString("Portal_UpToDate");
                    ShowErrorMessageBox(result_str);
                }
            }
        }

        /// <summary>
        /// Called on a worker thread. It fetches the Portal's top-key devices using the session and
        /// authentication key, returns quietly when there are none, and writes the edited choices
        /// back when the dialog closes, whatever its result.
        /// </summary>
        private void edit_portal() 
        { 
            QuicksetDevice[] res = null;
            ShowSearchingDialog("Please Wait");
            res = JavaServicesManager.Singleton.SetupService.GetTopKeyDevices(JavaServicesManager.Singleton.Session, JavaServicesManager.Singleton.AuthenticationKey);
            StopSearchingDialog();
            if (res == null)
                return;

            EditPortalKeysDialog portal = new EditPortalKeysDialog(_themes, _config, res);

            ShowPopup (portal, (Popup pop_up) => 
            {
                writeout_portal (portal);
            });
        }

        /// <summary>
        /// The write runs on a new thread. LockedTo entries 0, 2 and 1 become the power-on,
        /// power-off and mode devices, in that argument order, and the power toggles are converted
        /// together.
        /// </summary>
        private void writeout_portal(EditPortalKeysDialog portal) 
        { 
            Thread _writeout_portal = new Thread(() =>
                                                 {
                ShowSearchingDialog ("Please Wait");

                QuicksetDevice powerOn = DeviceManager.Singleton.ConvertDevice (portal.LockedTo[0]);
                QuicksetDevice powerOff = DeviceManager.Singleton.ConvertDevice (portal.LockedTo[2]);
                QuicksetDevice powerMode = DeviceManager.Singleton.ConvertDevice (portal.LockedTo[1]);
                List<QuicksetDevice> toggles = DeviceManager.Singleton.ConvertDevices (portal.PowerToggles);

                JavaServicesManager.Singleton.SetupService.SetupTopKeyDevices(JavaServicesManager.Singleton.Session, JavaServicesManager.Singleton.AuthenticationKey, powerOn, powerOff, powerMode, toggles);

                StopSearchingDialog ();
            });

            _writeout_portal.Start();
        }

        /// <summary>
        /// Handlers are attached before the search starts, so the started event is not missed. The
        /// handlers detach themselves once the search ends.
        /// </summary>
        public void ScanPortalIRBridges()
        {
            RegisterBridgeLocatorEvents();
            Task.Factory.StartNew(BridgeLocator.LocatePortal);
        }

        public void ScanIRBridges()
        {
            RegisterBridgeLocatorEvents();
            Task.Factory.StartNew(BridgeLocator.Locate);
        }

        /// <summary>
        /// Highlights the pressed entry. An out-of-range index, such as a drag off the menu,
        /// releases the highlight of the selected entry instead.
        /// </summary>
        public void OnMenu_IndexPressed(Int32 i)
        {
            if (i >= 0 && i < _menu.Count)
            {
                (_menu[i] as Button).IsPressed = true;
            }
            else
            {
                if (_menu.SelectedIndex >= 0 && _menu.SelectedIndex < _menu.Count)
                {
                    (_menu[_menu.SelectedIndex] as Button).IsPressed = false;
                }
            }
        }

        /// <summary>
        /// The waiting dialog is dismissed when the app pauses.
        /// </summary>
        public void OnPause()
        {
            NevoSmart.ShowWaitingDialog(false);
        }

        /// <summary>
        /// List taps always hand the room to the setup device wizard as well.
        /// </summary>
        public void OnRoomListIndexSelected(Int32 i)
        {
            OnRoomListIndexSelected(i, true);
        }

        public void OnRoomListIndexSelected(Int32 i, Boolean setDeviceSetupWizardRoom)
        {
            Debug.DebugWriteLine("NevoSmartAppViewBase.OnRoomListIndexSelected: " + i);
            // Negative indexes are ignored entirely.
            if (i < 0)
                return;

            var rooms = _location.Rooms.ToList();
            // Indexes refer to rooms sorted by Order, which can differ from _location.Rooms order.
            // SelectRoom looks up the index in the same sorted order.
            rooms.Sort((r1, r2) => r1.Order.CompareTo(r2.Order));

            // An index past the end runs SelectIRBlaster while _room still holds the previous
            // room, then clears _room and the guide's room.
            if (i < rooms.Count)
            {
                if (_room != null)
                {
                    // The old room loses this handler before _room is replaced.
                    _room.DeviceChanged -= OnRoomDeviceChanged;
                    _room = null;
                }

                _room = rooms[i];
                // The choice is stored on the default user, the location and AppSettings, so the
                // next start opens this room.
                _config.DefaultUser.DefaultRoom = _room;
                _location.DefaultRoom = _room;
                AppSettings.Instance.SetDefaultRoom(_room);
                SetupShortcutView.CurrentRoom = _room;
                // Demo mode is restored from settings through the setter, which still forces it
                // off on devices with a local IR blaster.
                DemoMode = AppSettings.Instance.DemoMode;

                // Restore DefaultDevice from Room's settings

                var defaultDevice = AppSettings.Instance.GetDefaultDevice(_config, _room.RegistrationNumber);

                // Resolution order: a non-editable room gets none and keeps its own DefaultDevice;
                // otherwise the stored device is used; otherwise the first device with a codeset;
                // otherwise the first device. Example: [ghosted without codeset, TV with codeset]
                // picks TV.
                if (!_room.IsEditable)
                {
                    defaultDevice = null;
                }
                else if (defaultDevice == null && _room.Devices != null && _room.Devices.Length > 0)
                {
                    var _defaultDevice = _room.Devices.Where(d => !string.IsNullOrEmpty(d.CodeSet)).FirstOrDefault();
                    if (_defaultDevice == null)
                    {
                        defaultDevice = _room.Devices[0];
                    }
                    else
                    {
                        defaultDevice = _defaultDevice;
                    }
                }

                // The blaster is selected before the views receive the room. Its background task
                // reads _room, which now holds the new room.
                SelectIRBlaster();

                SetupShortcutView.UpdateShortcuts();
                _controlPanel.CurrentView.Room = _room;
                _deviceDrawer.Room = _room;
                _volumeDrawer.Room = _room;
                _deviceList.Room = _room;
                _shortcutList.Room = _room;
                _tabControl.CurrentRoom = _room;
                // The handler is detached before attaching so selecting the same room again does
                // not subscribe it twice. It comes after the views', so it sees their new selection.
                _room.DeviceChanged -= OnRoomDeviceChanged;
                _room.DeviceChanged += OnRoomDeviceChanged;

                if (setDeviceSetupWizardRoom)
                {
                    SetupDeviceView.Room = _room;
                }
                else
                {
                    // When the wizard keeps its own room, only that room's handler is detached
                    // here, and the lines after the menu attach it again.
                    SetupDeviceView.Room.DeviceChanged -= SetupDeviceView.OnDeviceListIndexSelected;
                }

                _chanGuideView.CurrentRoom = _room;
                _menu.PrepareMenuFor(NevoTabControl.TabIndex.Room, _room);


                // Re-register the SetupDeviceView event whatever happened before
                SetupDeviceView.Room.DeviceChanged -= SetupDeviceView.OnDeviceListIndexSelected;
                SetupDeviceView.Room.DeviceChanged += SetupDeviceView.OnDeviceListIndexSelected;

                // Assigned after the views, the handler and the wizard have the room.
                if (_room.IsEditable)
                    _room.DefaultDevice = defaultDevice;
                Debug.DebugWriteLine("NevoSmartAppViewBase.OnRoomListIndexSelected: " + i + " - " + _room.Label);

                if (_room.HasValidGuideSettings)
                {
                    // A different service id makes the guide data manager switch country and
                    // service on a background task, with errors only logged. The same id only
                    // refreshes the guide.
                    if (_room.ChannelGuideSettings.ServiceId != RoviDataManager.Instance.ServiceId)
                    {
                        Debug.WriteLine(String.Format("NevoSmartAppViewBase: room.ServiceId: {0}, RoviDataManager.ServiceId: {1}", _room.ChannelGuideSettings.ServiceId, RoviDataManager.Instance.ServiceId));
                        Task.Factory.StartNew(() =>
                                                  {
                                                      try
                                                      {
                                                          RoviDataManager.Instance.SetCountryLocale(_room.ChannelGuideSettings.Country);
                                                          RoviDataManager.Instance.SetServiceId(_room.ChannelGuideSettings.ServiceId, null);
                                                      }
                                                      catch (Exception e)
                                                      {
                                                          Debug.WriteLine(e.ToString());
                                                      }
                                                  });
                    }
                    else
                    {
                        _chanGuideView.Refresh();
                    }
                }

                SetPowerInputPanelDevices();
                // A room without devices hides both the setup wizard and its buttons.
                if (_room.Devices == null || _room.Devices.Count() == 0)
                {
                    ShowHideSetupWizard(false);
                    ShowHideSetupWizardButtons(false);
                }
            }
            else
            {
                SelectIRBlaster();
                _room = null;
                _chanGuideView.CurrentRoom = _room;
            }

            Debug.DebugWriteLine("------------------- NevoSmartAppViewBase.OnRoomListIndexSelected: " + i + " FINISHED ------------------- ");
        }

        public void RefreshGuides()
        {
            if (_chanGuideView != null)
                _chanGuideView.Refresh();
        }

        /// <summary>
        /// Setting _roomList to null makes AddRoomList treat this as a first build, so the stored
        /// default room decides the selection. The first room in _config.AllRooms is then selected
        /// and the Room tab shown.
        /// </summary>
        public void ResetRoomList()
        {
            Remove(_roomList);
            _roomList = null;
            AddRoomList();

            if (_config.AllRooms.Length > 0)
            {
                SelectRoom(_config.AllRooms[0]);
            }
            else
            {
                SetupDeviceView.CurrentView.Visible = false;
                _chanGuideView.CurrentRoom = null;
                _tabControl.CurrentRoom = null;
            }

            SelectedTab = NevoTabControl.TabIndex.Room;
            NevoSmart.Instance.RequestRedraw();
        }

        /// <summary>
        /// Matches the room by reference in Order-sorted Rooms order and fires selection as if the user
        /// tapped it.
        /// </summary>
        public void SelectRoom(Room room)
        {
            // Index -1, for a room not in this location, is ignored. A match selects it and fires
            // the event, which runs OnRoomListIndexSelected.
            var rooms = _location.Rooms;

            if (room != null && rooms.Any())
            {
                var index = rooms.OrderBy(r => r.Order).ToList().FindIndex(w => w == room);

                if (index >= 0 && index < rooms.Length)
                {
                    _roomList.SelectedIndex = index;
                    _roomList.FireIndexSelected();
                }
            }
        }

        /// <summary>
        /// Assigns a deferred query over the current Devices array: devices with a non-blank
        /// codeset, ordered by Order. When Devices is null, Where throws, the exception is logged,
        /// and the popup keeps its previous list.
        /// </summary>
        public void SetPowerInputPanelDevices()
        {
            if (_powerInputPopup != null && _room != null)
            {
                try
                {
                    _powerInputPopup.Devices = _room.Devices.Where(f => !String.IsNullOrWhiteSpace(f.CodeSet)).OrderBy(f => f.Order);
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e.ToString());
                }
            }
        }

        /// <summary>
        /// The about window is pushed and shown like any popup, then marked visible and announced
        /// to listeners.
        /// </summary>
        public void ShowAboutDialog()
        {
            ShowPopup(_aboutWindow, null);
            _aboutWindow.Visible = true;
            if (SubControlVisibilityChanged != null)
            {
                SubControlVisibilityChanged(_aboutWindow, true);
            }
        }

        /// <summary>
        /// Only Low and Critical open the warning, reusing the shared message box. Every status is
        /// written to the debug log.
        /// </summary>
        public void ShowBatteryWarning(PortalBlaster.BatteryStatus status)
        {
            if (status == PortalBlaster.BatteryStatus.Low ||
                status == PortalBlaster.BatteryStatus.Critical)
            {
                String msg = NevoResourceManager.GetString("Portal_BatteryWarning");
                Debug.DebugWriteLine("Battery status: " + status);
                if (_messageBox == null)
                    _messageBox = new MessageBox(_themes.AppTheme, msg, 500, 250);

                _messageBox.Text = msg;
                ShowPopup(_messageBox, HandleMessageBoxClosed);
            }
            else
            {
                Debug.DebugWriteLine("Battery status: " + status);
            }
        }

        /// <summary>
        /// All error and info messages share one 500x250 message box created on first use. Each
        /// call replaces its text and pushes it again. mb is set only when this call created the
        /// box.
        /// </summary>
        public void ShowErrorMessageBox(String text, out MessageBox mb)
        {
            mb = null;
            if (_messageBox == null)
            {
                mb = _messageBox = new MessageBox(_themes.AppTheme, text, 500, 250);
            }

            _messageBox.Text = text;
            ShowPopup(_messageBox, HandleMessageBoxClosed);
        }

        public void ShowErrorMessageBox(String text)
        {
            MessageBox mb;
            ShowErrorMessageBox(text, out mb);
        }

        /// <summary>
        /// Showing needs a selected room and starts the wizard for it. Hiding returns to the
        /// ChannelGuide tab. Listeners are told before the visible-view stack changes.
        /// </summary>
        public void ShowHideProgramSetupGuide(Boolean visible)
        {
            if (visible && _room == null)
                return;

            if (ProgramGuideWizardView != null)
            {
                Debug.DebugWriteLine("ShowHideProgramSetupGuide(" + visible + ")");
                ProgramGuideWizardView.CurrentView.Visible = visible;
                if (!visible)
                {
                    TabControl.SelectedTabIndex = NevoTabControl.TabIndex.ChannelGuide;
                }
                else
                {
                    ProgramGuideWizardView.StartWizard(_room);
                }
                if (SubControlVisibilityChanged != null)
                {
                    SubControlVisibilityChanged(ProgramGuideWizardView.CurrentView as Drawable, visible);
                }
                ShowWizard(ProgramGuideWizardView.CurrentView as Drawable, visible);
            }
        }

        /// <summary>
        /// Shows the wizard without StartWizard, so it continues from its current step.
        /// </summary>
        public void ResumeProgramSetupGuide()
        {
            if (ProgramGuideWizardView != null)
            {
                ProgramGuideWizardView.CurrentView.Visible = true;
                if (SubControlVisibilityChanged != null)
                {
                    SubControlVisibilityChanged(ProgramGuideWizardView.CurrentView as Drawable, true);
                }
                ShowWizard(ProgramGuideWizardView.CurrentView as Drawable, true);
            }
        }

        /// <summary>
        /// Showing hides the setup buttons, and hiding hides every wizard page. The
        /// brand-not-listed count is reset on each call. The view state is refreshed before
        /// ShowWizard and again after listeners are told.
        /// </summary>
        public void ShowHideSetupWizard(Boolean isVisible)
        {
            if (isVisible)
            {
                SetupDeviceView.CurrentViewState.IsSetupButtonsVisible = false;
            }
            else
            {
                SetupDeviceView.CurrentView.HideAll();
            }

            Debug.DebugWriteLine("ShowHideSetupWizard(" + isVisible + ")");
            SetupDeviceView.ResetBrandNotListedCount();

            SetupDeviceView.CurrentViewState.IsViewVisible = isVisible;
            SetupDeviceView.UpdateViewState(SetupDeviceView.CurrentView);
            ShowWizard(SetupDeviceView.CurrentView as Drawable, isVisible);

            if (SubControlVisibilityChanged != null)
            {
                SubControlVisibilityChanged(SetupDeviceView.CurrentView as Drawable, isVisible);
            }
            SetupDeviceView.UpdateViewState(SetupDeviceView.CurrentView);
        }

        /// <summary>
        /// Changes only the buttons' flag and refreshes the view state; the stack and the main view
        /// are untouched.
        /// </summary>
        public void ShowHideSetupWizardButtons(Boolean isVisible)
        {
            SetupDeviceView.CurrentViewState.IsSetupButtonsVisible = isVisible;
            SetupDeviceView.UpdateViewState(SetupDeviceView.CurrentView);
        }

        /// <summary>
        /// Showing needs a selected room; hiding is always allowed.
        /// </summary>
        public void ShowHideShortcutWizard(Boolean isVisible)
        {
            if (!isVisible || _room != null)
            {
                Debug.DebugWriteLine("ShowHideShortcutWizard(" + isVisible + ")");
                SetupShortcutView.CurrentViewState.IsViewVisible = isVisible;
                SetupShortcutView.UpdateViewState(SetupShortcutView.CurrentView);
                ShowWizard(SetupShortcutView.CurrentView as Drawable, isVisible);
                if (SubControlVisibilityChanged != null)
                {
                    SubControlVisibilityChanged(SetupShortcutView.CurrentView as Drawable, isVisible);
                }
            }
        }

        /// <summary>
        /// Showing needs a selected room and always starts at SelectAccessory in Add mode. Hiding
        /// while a Blaster accessory is chosen reselects the IR blaster on the active view.
        /// </summary>
        public void ShowHideIRAccessoryWizard(Boolean isVisible, Boolean shouldPreserve)
        {
            if (!isVisible || _room != null)
            {
                Debug.DebugWriteLine("ShowHideIRAccessoryWizard(" + isVisible + ")");

                IRAccessoryView.CurrentRoom = _room;
                IRAccessoryView.CurrentViewState.IsViewVisible = isVisible;

                if (isVisible)
                {
                    IRAccessoryView.CurrentView.GoToStep(IRAccessoryWizardStep.SelectAccessory);
                    IRAccessoryView.Mode = WizardViewMode.Add;
                }
                else
                {
                    if (IRAccessoryView.CurrentIRAccessoryType == IRAccessoryType.Blaster)
                    {
                        // Handle Back -> Done
                        NevoSmart.Instance.ActiveView.SelectIRBlaster();
                    }
                }

                IRAccessoryView.UpdateViewState(IRAccessoryView.CurrentView);
                ShowWizard(IRAccessoryView.CurrentView as Drawable, isVisible);

                if (SubControlVisibilityChanged != null)
                {
                    SubControlVisibilityChanged(IRAccessoryView.CurrentView as Drawable, isVisible);
                }
            }
        }

        /// <summary>
        /// Showing needs a room. The tour starts only when a tutorial theme exists, and its finish
        /// handler is detached before being attached so it is never added twice.
        /// </summary>
        public void ShowHideTourWizard(Boolean visible)
        {
            if (!visible || _room != null)
            {
                Debug.DebugWriteLine("ShowHideTourWizard(" + visible + ")");

                if (visible)
                {
                    if (NevoSmart.Instance.NevoTutorialTheme != null)
                    {
                        TurnWizardController.Start();
                    }
                    TurnWizardController.OnTurnFinished -= TurnWizardController_OnTurnFinished;
                    TurnWizardController.OnTurnFinished += TurnWizardController_OnTurnFinished;
                }

                if (SubControlVisibilityChanged != null)
                {
                    SubControlVisibilityChanged(TurnWizardController.CurrentView, visible);
                }

                ShowWizard(TurnWizardController.CurrentView, visible);
            }
        }

        /// <summary>
        /// Each call pushes the popup and attaches OnPopupClosed, which pops one entry and detaches
        /// itself on close. A popup shown twice before closing therefore has two entries and two
        /// handlers.
        /// </summary>
        public override void ShowPopup(Popup p, PopupDelegate callback)
        {
            _visibleViews.Push(p);
            p.Closed += OnPopupClosed;
            if (SubControlVisibilityChanged != null)
            {
                SubControlVisibilityChanged(p, true);
            }
            base.ShowPopup(p, callback);
        }

        /// <summary>
        /// One searching dialog is reused. Each call restarts it with new text and pushes it onto
        /// the stack again.
        /// </summary>
        public void ShowSearchingDialog(String text)
        {
            if (_searchingDialog == null)
            {
                _searchingDialog = new SearchingDialog(_themes);
            }

            _searchingDialog.Start(text);
            _searchingDialog.Visible = true;
            ShowPopup(_searchingDialog, null);
        }

        /// <summary>
        /// Does nothing before the first ShowSearchingDialog; afterwards it calls Stop on the
        /// shared dialog.
        /// </summary>
        public void StopSearchingDialog()
        {
            if (_searchingDialog != null)
            {
                _searchingDialog.Stop();
            }
        }
        /// <summary>
        /// Empty hook for subclasses.
        /// </summary>
        public virtual void UpdateView()
        {
        }

        /// <summary>
        /// Raised for popups, wizards and lists as they are shown or hidden, so an owner can track
        /// what covers the main view.
        /// </summary>
        public event SubControlVisibilityChangedHandler SubControlVisibilityChanged;

        /// <summary>
        /// The explicit IView members forward to the Panel's own members.
        /// </summary>
        int IView.CenterX
        {
            get { return CenterX; }
        }

        int IView.CenterY
        {
            get { return CenterY; }
        }

        Panel IView.Parent
        {
            get { return Parent; }
        }

        object IView.Tag
        {
            get { return Tag; }
            set { Tag = value; }
        }

        bool IView.Contains(int x, int y)
        {
            return Contains(x, y);
        }
        #endregion
    }
}
