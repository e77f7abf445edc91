/*
 * Builds the app's top tab bar from a horizontal ListPanel that holds the room, channel guide,
 * program guide and shortcuts TabItems, plus settings, warning and demo items placed directly on
 * the panel to the right of that list. InitTabs creates every item and the channel guide
 * drop-down. UpdateTabStates rebuilds the list's contents when the current room or its devices
 * change, and when the shortcut recording methods run, keeping the selected tab selected. List
 * selection flows into NevoTabControl_IndexSelected, which moves the pressed state, records
 * _curSelectedIndex and fires TabItemSelectedEvent; tapping the already-selected room or channel
 * guide tab opens its drop-down instead. Menu picks return through the IndexSelected handlers,
 * which refresh tab icons and raise FilterSelected or CategorySelected.
 */
using System;
using System.Collections.Generic;
using Size = System.Drawing.Size;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Interfaces;
using FENTETRO.NevoCommon.Diagnostic;
using System.Linq;


namespace FENTETRO.Nevo.Controls
{
    /// <summary>
    ///     Tab control at the top of the app.
    /// </summary>
    public class NevoTabControl : Panel, IDisableOnMacro
    {
        #region Delegates

        /// <summary>
        ///     Filter selected delegate
        /// </summary>
        /// <param name="filter"> filter selected </param>
        public delegate void ChannelFilterSelected(Nevo.EPG.ChannelFilter filter);

        /// <summary>
        ///     Program category selected delegate
        /// </summary>
        /// <param name="category"> category selected </param>
        public delegate void ProgramCategorySelected(FENTETRO.Services.ProgramCategory category);

        /// <summary>
        ///     delegate - Which tab item is selected
        /// </summary>
        /// <param name="index"> index of the tab </param>
        public delegate void TabItemSelected(TabIndex index);

        #endregion

        #region TabIndex enum

        /// <summary>
        ///     Tab index
        /// </summary>
        public enum TabIndex
        {
            /// <summary>
            /// None is the TabItem.Index default until a constructor assigns one. These values are
            /// identities, not list positions: positions shift whenever UpdateTabStates rebuilds
            /// the list, so code maps positions to tabs through TabItem.Index.
            /// </summary>
            None = -1,
            Room = 0,
            ProgramGuide = 1,
            ChannelGuide = 2,
            Shortcuts = 3,
            Settings = 4,
            Warning = 5,
            Demo = 6
        }

        #endregion

        #region consts

        /// <summary>
        /// Pixel width and height of default tab icons and blink frames; the TabItem.Icon setter
        /// resizes every replacement icon to this size.
        /// </summary>
        private const int IconSize = 36;
        /// <summary>
        /// ItemHeight and ItemWidth only seed the _tabItemSize initializer; the constructor
        /// replaces that size with the theme's tab bar size before InitTabs runs.
        /// </summary>
        private const int ItemHeight = 64;
        private const int ItemWidth = 70;
        /// <summary>
        /// UpdateTabStates treats a device as a tuning device when TuningDeviceTypes.Contains finds
        /// the device's DeviceType in this string.
        /// </summary>
        private const string TuningDeviceTypes = "TSC";

        #endregion

        #region protected vars

        /// <summary>
        /// Created in InitTabs and placed at the panel's bottom edge (Y = Height); ClipControls is
        /// turned off so it can show outside the bar.
        /// </summary>
        protected FENTETRO.Nevo.Controls.Menu.ChanGuideMenuOptions _chanGuideMenu;
        protected Room _currentRoom;
        protected ListPanel _list;
        protected FENTETRO.Nevo.Controls.Menu.MainMenu _mainMenu;
        /// <summary>
        /// List position of the tab this control treats as pressed; -1 means none.
        /// NevoTabControl_IndexSelected compares an incoming position against it to tell a new
        /// selection from a repeat tap on the same tab.
        /// </summary>
        protected int _curSelectedIndex = -1;
        protected FENTETRO.Nevo.Controls.Menu.ProgramGuideMenuOptions _progGuideMenu;
        protected FENTETRO.Nevo.Controls.Menu.RoomListMenu _roomMenu;
        protected TabItem _settingsItem;
        /// <summary>
        /// Replaced in the constructor with the size of the theme's tab bar entry.
        /// </summary>
        protected Size _tabItemSize = new Size(ItemWidth, ItemHeight);
        protected TabItem _roomItem;
        protected TabItem _programViewItem;
        protected TabItem _chanViewItem;
        protected TabItem _shortcutsItem;
        protected TabItem _warningItem;
        protected TabItem _demoItem;
        protected NevoTheme _theme;

        #endregion

        #region private vars

        /// <summary>
        /// UpdateTabStates only touches the program guide tab while this is true.
        /// </summary>
        private bool _enableEPGProgramView;
        /// <summary>
        /// Recomputed on every UpdateTabStates call from the current room's blaster variant;
        /// decides whether the guide tabs are added to the list at all.
        /// </summary>
        private bool _showEPG;

        #endregion

        #region Constructor

        /// <summary>
        ///     Create an instance of the tab control
        /// </summary>
        /// <param name="theme"> theme </param>
        /// <param name="width"> width </param>
        /// <param name="height"> height </param>
        public NevoTabControl(NevoTheme theme, int width, int height)
            : base(width, height)
        {
            // The theme and _tabItemSize must be set before InitTabs, which reads both to build
            // and size every tab item.
            _theme = theme;
            var item = _theme[NevoTheme.Setup.tabbar];
            _tabItemSize = new Size(item.Width, item.Height);
            InitTabs();
        }

		/// <summary>
		/// Serializes UpdateTabStates, which is reached from room DeviceChanged events as well as
		/// from direct calls.
		/// </summary>
		private object _lockObj = new object();

        #endregion

        #region public properties

        /// <summary>
        ///     Gets current program category selected.
        /// </summary>
        public FENTETRO.Services.ProgramCategory Category
        {
            get { return _progGuideMenu.Category; }
        }

        /// <summary>
        ///     Filter selected.
        /// </summary>
        public Nevo.EPG.ChannelFilter ChannelGuideFilter
        {
            get { return _chanGuideMenu.CurrentFilter; }
            set
            { 
                // The filter is pushed into the menu and then the same handler as a user pick
                // runs, so the channel guide tab icon is refreshed and FilterSelected fires with
                // the new value.
                if (_chanGuideMenu != null)
                {
                    _chanGuideMenu.CurrentFilter = value;
                    _chanGuideMenu_IndexSelected(_chanGuideMenu.SelectedIndex);
                }
            }
        }

        /// <summary>
        ///     Gets or sets current room.
        /// </summary>
        public Room CurrentRoom
        {
            get { return _currentRoom; }
            set
            {
                // The old room is detached first so its device changes no longer rebuild this
                // control's tabs.
                if (_currentRoom != null) _currentRoom.DeviceChanged -= OnRoomDeviceChanged;
                _currentRoom = value;
                if (_currentRoom != null)
                {
                    // Removing before adding keeps exactly one subscription when the same room is
                    // assigned again; removing a handler that is not attached has no effect.
                    _currentRoom.DeviceChanged -= OnRoomDeviceChanged;
                    _currentRoom.DeviceChanged += OnRoomDeviceChanged;
                    // Tabs are recomputed only for a non-null room; assigning null leaves the
                    // current tabs as they are.
                    UpdateTabStates();
                }
            }
        }

        /// <summary>
        ///     Gets or sets main menu.
        /// </summary>
        public Menu.MainMenu MainMenu
        {
            get { return _mainMenu; }
            set
            {
                // The previous menu's handlers are detached and it is taken off the panel before
                // the new one is installed.
                if (_mainMenu != null)
                {
                    _mainMenu.IndexSelected -= OnMainMenuIndexSelected;
                    _mainMenu.MenuClosed -= OnMainMenuMenuClosed;
                    base.Remove(_mainMenu);
                }
                _mainMenu = value;
                if (_mainMenu != null)
                {
                    // The menu stays hidden until the settings tab opens it through ShowDropDown.
                    _mainMenu.Visible = false;
                    _mainMenu.ShowProxy = false;
                    _mainMenu.ShowSelection = false;
                    _mainMenu.IndexSelected += OnMainMenuIndexSelected;
                    _mainMenu.MenuClosed += OnMainMenuMenuClosed;
                    // Right-aligned under the settings item: with Width 800 and PopupWidth 300 the
                    // menu sits at X 500, Y = _settingsItem.Bottom. _settingsItem already exists
                    // because the constructor ran InitTabs.
                    Add(Width - _mainMenu.PopupWidth, _settingsItem.Bottom, _mainMenu);
                }
            }
        }

        /// <summary>
        ///     Gets or sets room menu.
        /// </summary>
        public Menu.RoomListMenu RoomMenu
        {
            get { return _roomMenu; }
            set
            {
                if (_roomMenu != null)
                {
                    // The previous room menu is detached and removed before the new one is
                    // installed.
                    _roomMenu.IndexSelected -= _roomMenu_IndexSelected;
                    base.Remove(_roomMenu);
                }
                _roomMenu = value;
                if (_roomMenu != null)
                {
                    _roomMenu.ShowProxy = false;
                    _roomMenu.IndexSelected += _roomMenu_IndexSelected;
                    // Runs before the menu is shown so the room tab's icon already matches the
                    // menu's selected room.
                    UpdateSelectedRoom();
                    _roomMenu.Visible = false;
                    // Placed at the panel's bottom edge; NevoTabControl_IndexSelected repositions
                    // it under the room tab each time it opens.
                    Insert(0, Height, _roomMenu, 0);
                }
            }
        }

        /// <summary>
        ///     Gets or sets Selected tab index.
        /// </summary>
        public TabIndex SelectedTabIndex
        {
            get
            {
                // Falls back to Room whenever the tracked position is -1 or past the end of the
                // list, for example right after a rebuild removed tabs.
                var index = TabIndex.Room;
                if (_curSelectedIndex >= 0 && _curSelectedIndex < _list.Count)
                {
                    index = ((TabItem) _list[_curSelectedIndex]).Index;
                }
                return index;
            }
            set
            {
            	// Logs the current tab read through the getter, before any change.
            	Debug.DebugWriteLine(" ----------- NevoTabcontrol: " + SelectedTabIndex);
                // With a valid tracked position, a different requested tab is looked up by
                // identity and selected by its position; returning here skips the
                // FireTabItemSelectedEvent call at the end.
                if (_curSelectedIndex >= 0 && _curSelectedIndex < _list.Count)
                {
                    if (((TabItem) _list[_curSelectedIndex]).Index != value)
                    {
                        for (int i = 0; i < _list.Count; i++)
                        {
                            var tab = _list[i] as TabItem;
                            if (tab != null && tab.Index == value)
                            {
                                _list.SelectItemByIndex(i);
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // Without a valid tracked position, the lookup is only attempted while a
                    // shortcut is being recorded.
                    if (MasterControl.Instance.IsShortcutRecordingInProgress)
                    {
                        // FindTabItem returns null for tabs that are not currently in the list,
                        // which skips the position search.
                        TabItem item = FindTabItem(value);

                        if (item != null)
                        {
                            for (int i = 0; i < _list.Count; i++)
                            {
                                var tab = _list[i] as TabItem;
                                if (tab != null && tab == item) 
                                {
                                    _list.SelectItemByIndex(i); 
                                    return;
                                }
                            }
                        }
                    }
                }
                // Reached when the requested tab is already selected, is not in the list, or no
                // lookup ran; it re-announces the list's current tab and saves it.
                FireTabItemSelectedEvent();
            }
        }

        /// <summary>
        /// Show or hide warning icon
        /// </summary>
        public bool EnableWarningIcon
        {
            get
            {
                return _warningItem.Visible;
            }

            set
            {
                _warningItem.Visible = value;
            }
        }

        /// <summary>
        /// Show or hide demo mode icon
        /// </summary>
        public bool EnableDemoMode
        {
            get
            {
                return _demoItem.Visible;
            }

            set
            {
                // Turning demo mode on shows the demo item and hides the warning; turning it off
                // hides both.
                _warningItem.Visible = value;
                _demoItem.Visible = value;
                
                if(value)
                    _warningItem.Visible = false;
            }
        }

        #endregion

        #region public events

        /// <summary>
        ///     Fires when filter selected.
        /// </summary>
        public event ChannelFilterSelected FilterSelected;

        /// <summary>
        ///     Fires when program category selected
        /// </summary>
        public event ProgramCategorySelected CategorySelected;

        /// <summary>
        ///     Fires when tab item selected.
        /// </summary>
        public event TabItemSelected TabItemSelectedEvent
        {
            add
            {
                // Null handlers are ignored, so adding or removing null leaves the backing event
                // unchanged.
                if (value != null)
                {
                    _TabItemSelectedEvent += value;
                }
            }
            remove
            {
                if (value != null)
                {
                    _TabItemSelectedEvent -= value;
                }
            }
        }

        /// <summary>
        /// Backing delegate for TabItemSelectedEvent; it is protected, so subclasses can raise it
        /// directly.
        /// </summary>
        protected event TabItemSelected _TabItemSelectedEvent;

        #endregion

        #region private methods

        #region find tab item

        /// <summary>
        /// Linear search over the list's current items only: settings, warning and demo never
        /// appear there, and the guide tabs are absent while UpdateTabStates leaves them out, so
        /// lookups for those return null.
        /// </summary>
        private TabItem FindTabItem(TabIndex index)
        {
            foreach (Drawable d in _list)
            {
                var item = d as TabItem;
                if (item != null && item.Index == index)
                {
                    return item;
                }
            }
            return null;
        }

        #endregion

        #region FireTabItemSelectedEvent
        
        /// <summary>
        /// Subscribers get the tab at the list's own SelectedIndex, while the saved value comes
        /// from SelectedTabIndex, which reads _curSelectedIndex; the setting is saved even when
        /// nobody is subscribed.
        /// </summary>
        private void FireTabItemSelectedEvent()
        {
            if (_TabItemSelectedEvent != null && _list.SelectedIndex >= 0)
            {
                _TabItemSelectedEvent(((TabItem) _list[_list.SelectedIndex]).Index);
            }

            //save the tab-index into app.settings. This will be used at the start-up.
            AppSettings.Instance.CurrentSelectedTab = SelectedTabIndex;
        }

        #endregion

        #region main menu/room

        /// <summary>
        /// Settings is not in the list, so nothing else releases its pressed look; both a menu
        /// choice and closing the menu do it here.
        /// </summary>
        private void OnMainMenuIndexSelected(int i)
        {
            _settingsItem.IsPressed = false;
        }

        private void OnMainMenuMenuClosed(PopupResult result)
        {
            _settingsItem.IsPressed = false;
        }

        /// <summary>
        /// Any device change in the current room can change which tabs are shown or enabled, so the
        /// whole tab state is recomputed.
        /// </summary>
        private void OnRoomDeviceChanged(Configuration.ChangeType change, Device device)
        {
            UpdateTabStates();
        }
        
        /// <summary>
        /// Updates the tab that is shown/hidden based on room/device.
        /// </summary>
        public void UpdateTabStates()
        {
			lock (_lockObj)
			{
                try
                {
                    // Items are collected in display order: room, channel guide, program guide,
                    // shortcuts.
                    var itemToBeShown = new List<Drawable>();

                    // Guide tabs are shown only for the three Xtreme blaster variants; a missing
                    // room or blaster hides them.
                    if (_currentRoom != null && _currentRoom.Blaster != null)
                    {
                        if (_currentRoom.Blaster.Variant == BlasterVariant.Xtreme ||
                            _currentRoom.Blaster.Variant == BlasterVariant.Xtreme1 ||
                            _currentRoom.Blaster.Variant == BlasterVariant.XtremeL) // xteme, xtreme1, xtremel
                            _showEPG = true;
                        else
                            _showEPG = false;
                    }
                    else
                        _showEPG = false;

                    var hasChan = false;
                    var hasCodes = false;

                    // The room tab is always shown, whatever the room contains.
                    itemToBeShown.Add(_roomItem);
					// Devices are scanned only for an editable room; otherwise both flags stay
					// false, leaving the shown guide and shortcut tabs disabled.
					if (_currentRoom != null && _currentRoom.IsEditable)
					{
						// Checking if any device within the room has the required info for using chanmvw, progmvw or shortcuts.
						var currDevices = _currentRoom.Devices;
						if (currDevices != null && currDevices.Length > 0)
						{
							foreach (var currDevice in currDevices)
							{
								// A device with a code set and a tuning type enables both the
								// guide tabs and shortcuts; a device with only a code set enables
								// shortcuts alone. One matching device is enough to set each flag.
								if (!string.IsNullOrEmpty(currDevice.CodeSet)
									&& TuningDeviceTypes.Contains(currDevice.DeviceType))
								{
									hasChan = true;
									hasCodes = true;
								}
								if (!string.IsNullOrEmpty(currDevice.CodeSet))
								{
									hasCodes = true;
								}
							}
						}
					}

                    // Locking down when in record button mode.
                    if (hasChan && MasterControl.Instance.IsShortcutRecordingInProgress)
                    {
                        hasChan = false;
                    }

                    if (_chanViewItem != null)
                    {
                        // Enabled is set even when the tab is then left out of the list, so it is
                        // already correct if a later rebuild shows it again.
                        _chanViewItem.Enabled = hasChan;
                        if (_showEPG)
                            itemToBeShown.Add(_chanViewItem);
                    }

                    if (_enableEPGProgramView)
                    {
                        if (_programViewItem != null)
                        {
                            _programViewItem.Enabled = hasChan;
                            if (_showEPG)
                                itemToBeShown.Add(_programViewItem);
                        }
                    }

                    // The shortcuts tab is always listed; only its enabled state depends on the
                    // room's code sets.
                    if (_shortcutsItem != null)
                    {
                        itemToBeShown.Add(_shortcutsItem);
                        _shortcutsItem.Enabled = hasCodes;
                    }    
                    
                    // The list is rebuilt from scratch each time, so item indices can shift; when the
                    // selected tab is no longer shown, _curSelectedIndex may point past the end or at a
                    // different tab.
                    var selectedItem = _list.SelectedIndex >= 0 && _list.SelectedIndex < _list.Count ? _list[_list.SelectedIndex] : null;
                    _list.Clear();
                    _list.AddRange(itemToBeShown);
                    // Clear drops the list's selection: the selected tab, if still shown, stays selected
                    // under its new index.
                    if (itemToBeShown.IndexOf(selectedItem) >= 0)
                        _curSelectedIndex = _list.SelectedIndex = itemToBeShown.IndexOf(selectedItem);
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion
        
        #region itemSelected

        /// <summary>
        /// Opens the main menu unless no menu is set or a shortcut is being recorded; in that case
        /// the pressed look is released at once, since the menu's close and select handlers will
        /// not run to release it.
        /// </summary>
        private void _settingsItem_TabItemSelected()
        {
            if (_mainMenu != null && !MasterControl.Instance.IsShortcutRecordingInProgress)
            {
                // When the room tab is pressed, the menu is first prepared for the current room.
                if (_roomItem.IsPressed)
                {
                    _mainMenu.PrepareMenuFor(TabIndex.Room, CurrentRoom);
                }
                _mainMenu.ShowDropDown(true);
            }
            else
            {
                _settingsItem.IsPressed = false;
            }
        }

        /// <summary>
        /// The warning item acts as a momentary button: it is released immediately and then asks
        /// the active view to check the IR bridge status.
        /// </summary>
        private void _warningItem_TabItemSelected()
        {
            _warningItem.IsPressed = false;
            NevoSmart.Instance.ActiveView.CheckIRBridgeStatus();
        }

        #endregion

        #region InitTabs
        
        /// <summary>
        ///     Init all of the tabs
        /// </summary>
        protected virtual void InitTabs()
        {
            // Settings Tab
            Image icon = new Image(_theme[NevoTheme.Setup.mainmenuicon]);
            // A separate image instance is tinted for the pressed look; TabItem clones it again
            // when it stores it.
            Image hiliteIcon = new Image(_theme[NevoTheme.Setup.mainmenuicon]);
            hiliteIcon.Tint = NevoTheme.ItemSelectedBackgroundColor;
            // Settings gets a permanent drop-down arrow and no divider, and sits at the right edge
            // with a 15 px margin.
            _settingsItem = new TabItem(icon, _theme, _tabItemSize.Width, _tabItemSize.Height, TabIndex.Settings)
                                {
                                    HighlightedIcon = hiliteIcon,
                                    AlwaysShowArrow = true,
                                    ShowDivider = false,
                                    Arrow = new Image(_theme[NevoTheme.ImageResource.dropdown_arrow])
                                };
            _settingsItem.TabItemSelected += _settingsItem_TabItemSelected;
            Add(Width - _tabItemSize.Width - 15, 0, _settingsItem);


            //WarningItem
            icon = new Image(_theme[NevoTheme.ImageResource.warning_icon]);
            hiliteIcon = new Image(_theme[NevoTheme.ImageResource.warning_icon]);
            hiliteIcon.Tint = NevoTheme.ItemSelectedBackgroundColor;
            // The warning item uses 26×26 icons instead of the default IconSize, passed through
            // the constructor that takes an icon size.
            hiliteIcon.Width = 26;
            hiliteIcon.Height = 26;
            _warningItem = new TabItem(icon, _theme, _tabItemSize.Width, _tabItemSize.Height, new Size(26, 26), TabIndex.Warning)
                                {
                                    HighlightedIcon = hiliteIcon,
                                    ShowDivider = false
                                };
            _warningItem.TabItemSelected += _warningItem_TabItemSelected;
            // Warning and demo are both placed just left of the settings item with a 5 px gap, so
            // they occupy overlapping space; both start hidden.
            Add(_settingsItem.X - _warningItem.Width - 5, 0, _warningItem);
            _warningItem.Visible = false;

            //Demo (to be shown in demo mode)
            icon = new Image(_theme[NevoTheme.Setup.demo_icon]);
            hiliteIcon = new Image(_theme[NevoTheme.Setup.demo_icon]);
            hiliteIcon.Tint = NevoTheme.ItemSelectedBackgroundColor;

            //_tabItemSize - will be very small
            _demoItem = new TabItem(icon, _theme, 80, _tabItemSize.Height, new Size(60,30), TabIndex.Demo)
            {
                HighlightedIcon = hiliteIcon,                                    
                ShowDivider = false 
            };
            _demoItem.TabItemSelected += _demoItem_TabItemSelected;
            Add(_settingsItem.X - _demoItem.Width - 5, 0, _demoItem);
            _demoItem.Visible = false;

            // The list spans from the left edge up to the warning item's X, with every item sized
            // to _tabItemSize.
            _list = new ListPanel(_warningItem.X, Height, Orientation.Horizontal) {ItemSize = _tabItemSize};
            _list.DrawDivider = false;
            _list.AllowSorting = false;

            // Room Tab
            icon = new Image(_theme[NevoTheme.DeviceIcons.living]);
            hiliteIcon = new Image(_theme[NevoTheme.DeviceIcons.living]);
            hiliteIcon.Tint = NevoTheme.ItemSelectedBackgroundColor;
            _roomItem = new TabItem(icon, _theme, _tabItemSize.Width, _tabItemSize.Height, TabIndex.Room)
                            {
                                HighlightedIcon = hiliteIcon,
                                Arrow = new Image(_theme[NevoTheme.ImageResource.dropdown_arrow])
                            };
            // Only room and shortcuts are added here; the channel guide item is created but enters
            // the list only through UpdateTabStates.
            _list.Add(_roomItem);

            // Channel guide Tab (shown by UpdateTabStates), its filter drop-down under it
            icon = new Image(_theme[NevoTheme.Icons.guide]);
            hiliteIcon = new Image(_theme[NevoTheme.Icons.guide]);
            hiliteIcon.Tint = NevoTheme.ItemSelectedBackgroundColor;
            _chanViewItem = new TabItem(icon, _theme, _tabItemSize.Width, _tabItemSize.Height, TabIndex.ChannelGuide)
                                {
                                    HighlightedIcon = hiliteIcon,
                                    Arrow = new Image(_theme[NevoTheme.ImageResource.dropdown_arrow])
                                };
            // The filter menu starts hidden at index 0 and is placed at the bar's bottom edge
            // until a repeat tap on the channel guide tab positions and opens it.
            _chanGuideMenu = new FENTETRO.Nevo.Controls.Menu.ChanGuideMenuOptions(_theme) { ShowProxy = false, Visible = false };
            _chanGuideMenu.SelectedIndex = 0;
            _chanGuideMenu.IndexSelected += _chanGuideMenu_IndexSelected;
            Insert(0, Height, _chanGuideMenu, 0);

            // Shortcuts Tab
            icon = new Image(_theme[NevoTheme.Icons.shortcuts]);
            hiliteIcon = new Image(_theme[NevoTheme.Icons.shortcuts]);
            hiliteIcon.Tint = NevoTheme.ItemSelectedBackgroundColor;
            _shortcutsItem = new TabItem(icon, _theme, _tabItemSize.Width, _tabItemSize.Height, TabIndex.Shortcuts)
                                 {
                                     HighlightedIcon = hiliteIcon
                                 };
            _list.Add(_shortcutsItem);
            
            // The room tab starts selected and pressed, with _curSelectedIndex matching, so the
            // first tap on the room tab counts as a repeat tap and opens the room menu.
            _curSelectedIndex = _list.SelectedIndex = 0;
            _roomItem.IsPressed = true;
            // The selection handler is attached only after the initial selection is in place.
            _list.IndexSelected += NevoTabControl_IndexSelected;
            Add(0, 0, _list);

            // Make sure clicks that are outside the boundaries of the control are still handled
            ClipControls = false;
        }

        /// <summary>
        /// Demo tab item selected
        /// </summary>
        void _demoItem_TabItemSelected()
        {
           // The demo item acts as a momentary button: it is released, then the active view scans
           // for IR bridges.
           _demoItem.IsPressed = false;
           //Scan irbridge
           NevoSmart.Instance.ActiveView.ScanIRBridges();                            
        }

        #endregion

        #region NevoTabControl_IndexSelected
        
        /// <summary>
        ///     Index changed
        /// </summary>
        /// <param name="i"> index </param>
        protected void NevoTabControl_IndexSelected(int i)
        {
            // Selecting a disabled tab puts the list's selection back on the previously tracked
            // position and leaves _curSelectedIndex unchanged; a position of -1 skips this check.
            if (i >= 0 && !_list[i].Enabled)
            {
                _list.SelectedIndex = _curSelectedIndex;
            }
            else
            {
                // A new tab releases the old one, presses the new one and fires the selection
                // event; a position outside the list only releases the old tab.
                if (_curSelectedIndex != i)
                {
                    if (_curSelectedIndex >= 0 && _curSelectedIndex < _list.Count)
                    {
                        ((TabItem) _list[_curSelectedIndex]).IsPressed = false;
                    }

                    if (i >= 0 && i < _list.Count)
                    {
                        ((TabItem) _list[i]).IsPressed = true;
                        _curSelectedIndex = i;
                        FireTabItemSelectedEvent();
                    }
                }
                else
                {
                    // A repeat tap on the selected tab opens that tab's drop-down directly under
                    // it (Y = item.Bottom); other tab types ignore repeat taps.
                    if (i >= 0 && i < _list.Count)
                    {

                        var item = (TabItem) _list[i];
                        switch (item.Index)
                        {
                            case TabIndex.Room:
                                // The room menu is not opened while a shortcut is being recorded.
                                if (!MasterControl.Instance.IsShortcutRecordingInProgress)
                                {
                                    _roomMenu.X = item.X + _roomMenu.PopupWidth - _roomMenu.Width;
                                    _roomMenu.Y = item.Bottom;
                                    _roomMenu.ShowDropDown(true);
                                }
                                break;

                            case TabIndex.ChannelGuide:
                                //only show if the current room has valid guide settings.
                                if (_currentRoom.HasValidGuideSettings)
                                {
                                    _chanGuideMenu.X = item.X + _chanGuideMenu.PopupWidth - _chanGuideMenu.Width;
                                    _chanGuideMenu.Y = item.Bottom;
                                    _chanGuideMenu.ShowDropDown(true);
                                }
                                break;
                        }
                    }
                }
                // The incoming position is always recorded, including -1 or one that did not fire
                // an event.
                _curSelectedIndex = i;
            }
        }

        #endregion

        #region event handlers
        
        /// <summary>
        ///     Channel guide filter selection changed
        /// </summary>
        /// <param name="i"> index of selected item </param>
        protected void _chanGuideMenu_IndexSelected(int i)
        {
            // The tab icon is refreshed before subscribers hear of the new filter, which they
            // receive from the menu's current value.
            UpdateSelectedChanGuide();
            if (FilterSelected != null)
            {
                FilterSelected(ChannelGuideFilter);
            }
        }

        /// <summary>
        ///     Program guide category selection changed
        /// </summary>
        /// <param name="i"> index of selected item </param>
        protected void _progGuideMenu_IndexSelected(int i)
        {
            // Same order as the channel guide handler: refresh the tab icon, then raise
            // CategorySelected with the menu's current category.
            UpdateSelectedProgGuide();
            if (CategorySelected != null)
            {
                CategorySelected(Category);
            }
        }

        /// <summary>
        ///     Room selection changed
        /// </summary>
        /// <param name="i"> index of selected item </param>
        protected void _roomMenu_IndexSelected(int i)
        {
            // A room pick only refreshes the room tab's icon; no event is raised from this
            // control.
            UpdateSelectedRoom();
        }

        #endregion

        #endregion

        #region public methods
        
        #region Disable

        /// <summary>
        ///     Used to disable the tabview when in macro mode
        /// </summary>
        /// <param name="disable"> true to disable. false to enable. </param>
        public void Disable(bool disable)
        {
        }

        #endregion

        #region shortcut related

        /// <summary>
        ///     Starts the icon blinking that indicates that the app is in executing shortcut mode.
        /// </summary>
        public void StartRecordingShortcut()
        {
            // Each of the three frames is shown for BlinkRate ms in turn; nothing happens when the
            // shortcuts tab is not in the list.
            TabItem item = FindTabItem(TabIndex.Shortcuts);
            if (item != null)
            {
                item.StartIconBlinking(new[]
                                           {
                                               new Image(_theme[NevoTheme.Icons.recording_red1]),
                                               new Image(_theme[NevoTheme.Icons.recording_red2]),
                                               new Image(_theme[NevoTheme.Icons.recording_red3])
                                           });
            }

            // UpdateTabStates rereads IsShortcutRecordingInProgress, so the guide tabs' enabled
            // state follows that flag as it stands at this call.
            UpdateTabStates();
        }

        /// <summary>
        ///     Stops the blinking - returns it to its normal state.
        /// </summary>
        public void StopRecordingShortcut()
        {
            TabItem item = FindTabItem(TabIndex.Shortcuts);
            if (item != null)
            {
                // StopIconBlinking removes the frames and restores the icons to match the tab's
                // pressed state.
                item.StopIconBlinking();
            }

            UpdateTabStates();
        }

        #endregion

        #region update selected

        /// <summary>
        ///     Update the selected item in channel guide menu
        /// </summary>
        public void UpdateSelectedChanGuide()
        {
            // The tab takes both of the menu's current icons; when the channel guide tab is not in
            // the list, nothing changes.
            if (_chanGuideMenu != null)
            {
                try
                {
                    TabItem item = FindTabItem(TabIndex.ChannelGuide);
                    if (item != null)
                    {
                        item.Icon = _chanGuideMenu.CurrentIcon;
                        item.HighlightedIcon = _chanGuideMenu.CurrentIconHighlighted;
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e.ToString());
                }
            }
        }

        /// <summary>
        ///     Update the selected item in program guide menu
        /// </summary>
        public void UpdateSelectedProgGuide()
        {
            if (_chanGuideMenu != null)
            {
                try
                {
                    // Copies the program guide menu's current icons onto the program guide tab
                    // when that tab is in the list.
                    TabItem item = FindTabItem(TabIndex.ProgramGuide);
                    if (item != null)
                    {
                        item.Icon = _progGuideMenu.CurrentIcon;
                        item.HighlightedIcon = _progGuideMenu.CurrentIconHighlighted;
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e.ToString());
                }
            }
        }

        /// <summary>
        ///     Update the selected item in room menu
        /// </summary>
        public void UpdateSelectedRoom()
        {
            if (_roomMenu != null)
            {
                try
                {
                    TabItem item = FindTabItem(TabIndex.Room);
                    if ((item != null) && _roomMenu.SelectedRoom != null)
                    {
                        // The room icon comes from the theme by the selected room's icon value;
                        // its highlighted copy is a tinted clone, and the TabItem setters clone
                        // and resize both again.
                        Image icon = new Image(_theme.GetRoomIcon(_roomMenu.SelectedRoom.Icon));
                        item.Icon = icon;

                        Image hiliteIcon = icon.Clone() as Image;
                        hiliteIcon.Tint = NevoTheme.ItemSelectedBackgroundColor;
                        item.HighlightedIcon = hiliteIcon;
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e.ToString());
                }
            }
        }

        #endregion

        #endregion

        #region TabItem class

        /// <summary>
        ///     TabItem on the tab control
        /// </summary>
        protected class TabItem : Panel
        {
            #region public fields

            /// <summary>
            ///     TabIndex
            /// </summary>
            public TabIndex Index = TabIndex.None;

            #endregion

            /// <summary>
            ///     Create an instance of tab item
            /// </summary>
            /// <param name="icon"> normal icon </param>
            /// <param name="theme"> theme </param>
            /// <param name="index"> tabindex </param>
            /// <param name="width"> width </param>
            /// <param name="height"> height </param>
            public TabItem(Image icon, NevoTheme theme, int width, int height, TabIndex index)
                : base(width, height)
            {
                // Children are added in order: toggle background, the icon centered at the default
                // IconSize, then the divider on the right edge.
                _icon = icon;
                _toggle = new Toggle(null, new Image(theme[NevoTheme.Setup.tabbardown]), null);

                Add(0, 0, _toggle);
                if (_icon != null)
                {
                    _icon.Width = _iconSize.Width;
                    _icon.Height = _iconSize.Height;
                    Add(CenterX - _icon.CenterX, CenterY - _icon.CenterY, _icon);
                }
                _divider = new Image(theme[NevoTheme.Setup.tabdivider]);
                Add(Width - _divider.Width, 0, _divider);

                Index = index;
                Debug.DebugWriteLine(" -------------- Addinew TabItem: " + index.ToString());
            }

            /// <summary>
            /// Same as the other constructor, but the given icon size is stored so HighlightedIcon
            /// uses it too; the Icon setter still resizes replacements to IconSize.
            /// </summary>
            public TabItem(Image icon, NevoTheme theme, int width, int height, Size iconSize, TabIndex index)
                : base(width, height)
            {
                _icon = icon;
                _toggle = new Toggle(null, new Image(theme[NevoTheme.Setup.tabbardown]), null);

                Add(0, 0, _toggle);
                _iconSize = iconSize;
                if (_icon != null)
                {
                    _icon.Width = iconSize.Width;
                    _icon.Height = iconSize.Height;
                    Add(CenterX - _icon.CenterX, CenterY - _icon.CenterY, _icon);
                }
                _divider = new Image(theme[NevoTheme.Setup.tabdivider]);
                Add(Width - _divider.Width, 0, _divider);

                Index = index;
                Debug.DebugWriteLine(" -------------- Addinew TabItem: " + index.ToString());
            }

            /// <summary>
            ///     Gets or sets a value indicating whether always show item.
            /// </summary>
            public bool AlwaysShowArrow
            {
                // Only read when Arrow is set or IsPressed changes, so changing it later has no
                // visible effect until one of those happens.
                get { return _alwaysShowArrow; }
                set { _alwaysShowArrow = value; }
            }

            /// <summary>
            ///     Sets arrow
            /// </summary>
            public Drawable Arrow
            {
                set
                {
                    _arrow = value;
                    if (_arrow != null)
                    {
                        // The arrow sits in the bottom-right corner with a 5 px margin, visible
                        // when it is always shown or the tab is pressed.
                        Add(Width - _arrow.Width - 5, Bottom - _arrow.Height - 5, _arrow);
                        _arrow.Visible = AlwaysShowArrow || IsPressed;
                    }
                }
            }

            /// <summary>
            ///     Sets highlighted icon
            /// </summary>
            public Image HighlightedIcon
            {
                set
                {
                    // The previous highlight is removed first; the new one is a clone sized to
                    // _iconSize and visible only while pressed.
                    if (_iconHighlighted != null)
                    {
                        Remove(_iconHighlighted);
                    }
                    if (value != null)
                    {
                        _iconHighlighted = value.Clone() as Image;
                        _iconHighlighted.Width = _iconSize.Width;
                        _iconHighlighted.Height = _iconSize.Height;
                        _iconHighlighted.Visible = IsPressed;
                        if (_arrow != null)
                        {
                            // With an arrow present, the highlight is inserted ahead of the arrow
                            // in the child order; otherwise it is centered on the toggle.
                            Insert(CenterX - _iconHighlighted.CenterX, CenterY - _iconHighlighted.CenterY,
                                   _iconHighlighted, _arrow);
                        }
                        else
                        {
                            Add(_toggle.CenterX - _iconHighlighted.CenterX, _toggle.CenterY - _iconHighlighted.CenterY,
                                _iconHighlighted);
                        }
                    }
                    else
                    {
                        _iconHighlighted = null;
                    }
                }
            }

            /// <summary>
            ///     Sets icon
            /// </summary>
            public Image Icon
            {
                set
                {
                    // The replacement is a clone fixed at IconSize and goes ahead of the arrow
                    // when one exists; null just clears the field after removing the old icon.
                    if (_icon != null)
                    {
                        Remove(_icon);
                    }
                    if (value != null)
                    {
                        _icon = value.Clone() as Image;
                        _icon.Width = IconSize;
                        _icon.Height = IconSize;
                        if (_arrow != null)
                        {
                            Insert(CenterX - _icon.CenterX, CenterY - _icon.CenterY, _icon, _arrow);
                        }
                        else
                        {
                            Add(CenterX - _icon.CenterX, CenterY - _icon.CenterY, _icon);
                        }
                    }
                    else
                    {
                        _icon = null;
                    }
                }
            }

            /// <summary>
            ///     Gets or sets whether tab item is pressed.
            /// </summary>
            public bool IsPressed
            {
                get { return _toggle.IsPressed; }
                set
                {
                    // The toggle always takes the new state, but the other children are left alone
                    // while blinking so the blink frames stay in control of what is shown.
                    _toggle.IsPressed = value;
                    if (!_blinking)
                    {
                        _divider.Visible = !value;
                        // Icons are swapped only when a highlighted icon exists; otherwise the
                        // normal icon stays visible in both states.
                        if (_iconHighlighted != null)
                        {
                            _icon.Visible = !value;
                            _iconHighlighted.Visible = value;
                        }
                        if (_arrow != null)
                        {
                            _arrow.Visible = AlwaysShowArrow | value;
                        }
                    }
                }
            }

            /// <summary>
            ///     Gets or sets whether divider should be rendered.
            /// </summary>
            public bool ShowDivider
            {
                get { return _showDivider; }
                set
                {
                    _showDivider = value;
                    // False removes the divider from the children; setting true again later does
                    // not add it back.
                    if (!_showDivider)
                    {
                        Remove(_divider);
                    }
                }
            }

            /// <summary>
            /// Milliseconds each blink frame stays visible.
            /// </summary>
            private const int BlinkRate = 350;
            private bool _alwaysShowArrow;
            private int _animationTime;
            private Drawable _arrow;
            private bool _blinking;
            private Image _divider;
            private Image _icon;
            private Image _iconHighlighted;
            private Image[] _iconsBlink;
            /// <summary>
            /// Frame currently shown; -1 means no frame has been shown yet.
            /// </summary>
            private int _indexBlinkIcon;
            private bool _showDivider = true;

            private Size _iconSize = new Size(IconSize, IconSize);
            private Toggle _toggle;

            /// <summary>
            ///     Fires when tab item selected
            /// </summary>
            public event EmptyDelegate TabItemSelected;

            /// <summary>
            ///     Draw the tab item
            /// </summary>
            /// <param name="deltaMs"> elapsed ms since last draw </param>
            /// <returns> true to stop further drawing </returns>
            public override bool Draw(int deltaMs)
            {

                if (_blinking)
                {
                    // deltaMs accumulates until BlinkRate is reached, then the timer resets to 0
                    // and any excess is dropped: deltas of 200 and 200 reach 400, switch frames
                    // and lose 50 ms.
                    _animationTime += deltaMs;
                    if (_animationTime >= BlinkRate)
                    {
                        _animationTime = 0;
                        if (_iconsBlink != null)
                        {
                            // The shown frame is hidden and the index wraps around: with three
                            // frames it goes -1, 0, 1, 2, 0, and so on.
                            if (_indexBlinkIcon >= 0)
                            {
                                _iconsBlink[_indexBlinkIcon].Visible = false;
                            }
                            _indexBlinkIcon++;
                            if (_indexBlinkIcon >= _iconsBlink.Length)
                            {
                                _indexBlinkIcon = 0;
                            }
                            _iconsBlink[_indexBlinkIcon].Visible = true;
                        }
                    }
                }
                return base.Draw(deltaMs);
            }

            /// <summary>
            ///     Touch handler
            /// </summary>
            /// <param name="x"> touch point x </param>
            /// <param name="y"> touch point y </param>
            /// <returns> true to stop handle </returns>
            public override bool HandleDown(int x, int y)
            {
                // A down event only shows the pressed look; TabItemSelected waits for the up
                // event.
                if (CanHandleEvents)
                {
                    IsPressed = true;
                }
                return CanHandleEvents;
            }

            /// <summary>
            ///     Touch up handler
            /// </summary>
            /// <param name="x"> touch point x </param>
            /// <param name="y"> touch point y </param>
            /// <returns> true to stop handle </returns>
            public override bool HandleUp(int x, int y)
            {
                // TabItemSelected fires on release when the item can handle events; the return
                // value reports whether it could.
                if (CanHandleEvents && TabItemSelected != null)
                {
                    TabItemSelected();
                }
                return CanHandleEvents;
            }

            /// <summary>
            ///     Start icon blinking
            /// </summary>
            /// <param name="iconsBlink"> icons for blinking animation </param>
            public void StartIconBlinking(Image[] iconsBlink)
            {
                // Both normal and highlighted icons are hidden, and each frame is resized,
                // centered and added hidden; with index -1, the first frame appears only after the
                // first BlinkRate elapses.
                _icon.Visible = false;
                if (_iconHighlighted != null)
                {
                    _iconHighlighted.Visible = false;
                }
                _animationTime = 0;
                _indexBlinkIcon = -1;
                // With a null array the blinking flag is still set, but Draw finds no frames to
                // show.
                if (iconsBlink != null)
                {
                    _iconsBlink = iconsBlink;
                    foreach (Image image in iconsBlink)
                    {
                        image.Width = IconSize;
                        image.Height = IconSize;
                        Add(CenterX - image.CenterX, CenterY - image.CenterY, image);
                        image.Visible = false;
                    }
                }
                _blinking = true;
            }

            /// <summary>
            ///     Stop icon blinking
            /// </summary>
            public void StopIconBlinking()
            {
                // Blinking is cleared before IsPressed is reapplied, so the setter again updates
                // the divider, icons and arrow to match the current pressed state.
                _blinking = false;
                if (_iconsBlink != null)
                {
                    foreach (Image image in _iconsBlink)
                    {
                        Remove(image);
                    }
                }
                _iconsBlink = null;
                IsPressed = _toggle.IsPressed;
            }
        }

        #endregion
    }
}
