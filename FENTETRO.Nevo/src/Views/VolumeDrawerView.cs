/*
 * Builds a sliding volume drawer that sends volume up, volume down and mute IR actions for a room,
 * and lets the user pick which device receives them. The constructor lays out a background, a
 * title overhang, a scrollable device list, a volume wheel and a mute button. It then routes wheel
 * direction changes and mute press and release to SendIRAction and StopIRAction. The Room setter
 * subscribes to the room's DeviceChanged event, and each event rebuilds the list through
 * SetDevices and updates _activeDevice and visibility. Selecting a row writes the room's
 * VolumeLockDevice, and GetSelectedDevice picks the IR target from the selected row, falling back
 * to the active device.
 */
using System;

using System.Drawing;
using com.fentetro.nevo.render;

using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Actions;

namespace FENTETRO.Nevo.Views
{
    public class VolumeDrawerView : Drawer
    {
        public const int HandleHeight = 75;
        
        private const string MuteOutron = "MUT";

        /// <summary>
        /// Rows shown at once. The list height is this times VolumeItemHeight (6 × 59 = 354
        /// pixels), and SetDevices pads with blank rows up to this count.
        /// </summary>
        private const int VolumeDisplayItems = 6;

        private const string VolumeDownOutron = "VL-";

        private const int VolumeItemHeight = 59;

        private const string VolumeUpOutron = "VL+";

        #region Fields (10)

        /// <summary>
        /// Device reported by the room's DeviceChanged events. It is the IR target when the
        /// selected row carries no device, it decides whether the active-device row is added, and
        /// the Visible override checks its code set.
        /// </summary>
        protected Device _activeDevice;
        protected Drawable _background;
        protected ListPanel _devices;
        protected GLFont _font;
        protected Image _handleArrowClose;
        protected Image _handleArrowOpen;
        protected Room _room;
        /// <summary>
        /// Currently toggled row, or null. SetDevices resets it on every rebuild.
        /// </summary>
        protected VolumeItem _selected;
        protected NevoTheme _theme;
        protected VolumeWheel _wheel;

        #endregion Fields  

        #region Constructors (1)

        /// <summary>
        /// The drawer is as wide as the background plus the title image, so the list can sit beside
        /// the background. The handle shape is bg.Width wide and HandleHeight tall.
        /// </summary>
        public VolumeDrawerView(NevoTheme theme, Texture bg, Button mute)
            : base(bg.Width + theme[NevoTheme.ImageResource.vol_drawer_top].Width, bg.Height, new Shape(bg.Width, HandleHeight, ShapeType.Round, Color.Transparent), Orientation.Horizontal, -theme[NevoTheme.ImageResource.vol_drawer_row].Width)
        {
            #region Argument Checking

            if (theme == null)
            { throw new ArgumentNullException("images"); }
            

            #endregion Argument Checking

            _theme = theme;
            _font = theme.GetFontFor(this);
            // The same image is used for both button states, so the title looks the same when
            // pressed.
            Button titleButton = new Button(
                new Image(theme[NevoTheme.ImageResource.vol_drawer_top]),
                new Image(theme[NevoTheme.ImageResource.vol_drawer_top]),
                null, null);
            titleButton.HorizontalAlignment = Alignment.Center;
            titleButton.DisplayOrientation = Orientation.Horizontal;

            Panel overhang = new Panel(titleButton.Width, titleButton.Height);
            overhang.Add(0, 0, titleButton);

            Text label = new Text(theme.GetFont(16), NevoResourceManager.GetString("VolumeTitle"));
            // The label sits 10 pixels from the left, centred vertically on the overhang and then
            // shifted 5 pixels down.
            overhang.Add(10, overhang.CenterY - label.CenterY + 5, label);
            //end overhang drawer title

            Image row = new Image(theme[NevoTheme.ImageResource.vol_drawer_row]);
            Image bottom = new Image(theme[NevoTheme.ImageResource.vol_drawer_bottom]);

            _background = new Image(bg);

            Add(0, 0, _background);
            // Overhang, list and bottom image are all placed at x = _handle.Width, so they start
            // to the right of the handle area.
            Add(_handle.Width, 2, overhang);

            // The list is one row image wide and exactly VolumeDisplayItems rows tall. Extra rows
            // scroll, and sorting is turned off so rows cannot be dragged into a new order.
            _devices = new ListPanel(row.Width, VolumeDisplayItems * VolumeItemHeight, Orientation.Vertical);
            _devices.IndexSelected += new IntDelegate(list_IndexSelected);
            _devices.ItemSize = new System.Drawing.Size(row.Width, VolumeItemHeight);
            _devices.Padding = 0;
            _devices.AllowSorting = false;
            _devices.ScrollPositionColor = theme.GetSelectionColor(NevoTheme.Elements.DeviceDrawer);
            _devices.ClipControls = true;

            _wheel = new VolumeWheel(
                theme[NevoTheme.Setup.volumedial],
                new Texture[] {
                    theme[NevoTheme.Setup.volumedial2], 
                    theme[NevoTheme.Setup.volumedial3], 
                    theme[NevoTheme.Setup.volumedial4], 
                    theme[NevoTheme.Setup.volumedial5]

                },
                new Texture[] {
                    theme[NevoTheme.Setup.volumedial9], 
                    theme[NevoTheme.Setup.volumedial8], 
                    theme[NevoTheme.Setup.volumedial7], 
                    theme[NevoTheme.Setup.volumedial6]

                });

            Add(_handle.Width, titleButton.Y + titleButton.Height, _devices);
            // The bottom image is placed directly under the list's bottom edge.
            Add(_handle.Width, _devices.Bottom, bottom);
           

            _wheel.StateChanged += new DirectionDelegate(_wheel_StateChanged);
            // Pressing mute sends the mute action and releasing it stops IR, so the two handlers
            // must stay paired.
            mute.Pressed += new ButtonDelegate(mute_Pressed);
            mute.Released += new ButtonDelegate(mute_Released);
            // Portrait puts the wheel at x 13 and landscape at x 38. Mute is centred under the
            // wheel: a 100-pixel wheel and a 60-pixel button in portrait give x = (100 − 60) / 2 +
            // 13 = 33.
            if (NevoSmart.Instance.Width < NevoSmart.Instance.Height)
            {
                Add(13, 87, _wheel);
                Add((_wheel.Width - mute.Width) / 2 + _wheel.X, 370, mute);
            }
            else
            {
                Add(38, 87, _wheel);
                Add((_wheel.Width - mute.Width) / 2 + _wheel.X, 364, mute);
            }

            // Both arrows are added at the same spot, and the close arrow starts hidden, so only
            // the open arrow shows while the drawer is closed. AnimationFinished and StopSlide
            // switch it later.
            if (NevoSmart.Instance.Width > NevoSmart.Instance.Height)
            {
                _handleArrowOpen = new Image(theme[NevoTheme.ImageResource.vol_sliding_tab_left]);
                _handleArrowClose = new Image(theme[NevoTheme.ImageResource.vol_sliding_tab_right]);
                Add(18, 22, _handleArrowOpen);
                Add(18, 22, _handleArrowClose);
                _handleArrowClose.Visible = false;
            }
            else
            {
                _handleArrowOpen = new Image(theme[NevoTheme.ImageResource.vol_sliding_tab_small_left]);
                _handleArrowClose = new Image(theme[NevoTheme.ImageResource.vol_sliding_tab_small_right]);
                Add(10, 22, _handleArrowOpen);
                Add(10, 22, _handleArrowClose);
                _handleArrowClose.Visible = false;
            }
            
            // With null, the list gets VolumeDisplayItems blank rows, so it has its full height
            // before any room is assigned.
            SetDevices(null);
        }

        #endregion Constructors

        #region Properties (4)

        public int ClosedWidth
        {
            get { return _background.Width; }
        }

        public Room Room
        {
            get
            {
                return _room;
            }
            set
            {
                // The active device is cleared first, so SetDevices does not add an active-device
                // row for a device from the previous room.
                _activeDevice = null;

                // The handler is detached from the old room so its events no longer rebuild this
                // list.
                if (_room != null)
                {
                    _room.DeviceChanged -= new Room.DeviceDelegate(_room_DeviceChanged);
                }

                _room = value;

                if (_room != null)
                {
                    _room.DeviceChanged += new Room.DeviceDelegate(_room_DeviceChanged);
                    SetDevices(_room.Devices);
                    // The drawer is hidden when the room has no devices; otherwise visibility is
                    // left as it was.
                    if (_room.Devices == null || _room.Devices.Length == 0)
                    {
                        Visible = false;
                    }
                }
                else
                {
                    SetDevices(null);
                    Visible = false;
                }
                // Every room change leaves the drawer closed.
                Close();
            }
        }

        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                // An active device whose code set starts with 'H' forces the drawer hidden
                // whatever value is assigned. With no active device or an empty code set, the
                // value passes through unchanged.
                if (_activeDevice != null
                    && !string.IsNullOrEmpty(_activeDevice.CodeSet)
                    && _activeDevice.CodeSet[0] == 'H')
                {
                    base.Visible = false;
                    return;
                }
                base.Visible = value;
            }
        }

        /// <summary>
        /// When closed, this adds the base's _slideDistance to Width; when open it returns Width
        /// alone.
        /// </summary>
        public int VisibleWidth
        {
            get
            {
                if (!_isOpen)
                {
                    return (int)Width + _slideDistance;
                }
                return (int)Width;
            }
        }

        #endregion Properties

        #region Methods (13)      
        
        /// <summary>
        /// Uses the selected row's device if it has one. A selected active-device row (null tag) or
        /// no selection falls back to _activeDevice. Returns null when neither exists.
        /// </summary>
        private Device GetSelectedDevice()
        {
            Device device = null;

            if ((_selected != null) && (_selected.Tag != null))
            {
                device = _selected.Tag as Device;
            }
            else if (_activeDevice != null)
            {
                device = _activeDevice;
            }
            return device;
        }

        /// <summary>
        /// Spacer images fail the VolumeItem cast and disabled rows are skipped, so only real
        /// enabled rows react. A device row locks the room's volume to that device, and the
        /// active-device row clears the lock to null. Both set IsConfigDirty. This needs _room to
        /// be non-null.
        /// </summary>
        private void list_IndexSelected(int i)
        {
            VolumeItem selection = _devices[i] as VolumeItem;
            if ((selection != null)&&(selection.IsItemEnabled))
            {

                if (_selected != null)
                {
                    _selected.Toggled = false;
                }

                _selected = selection;

                if (_selected != null)
                {
                    _selected.Toggled = true;
                    if (_selected.Tag is Device)
                    {
                        _room.VolumeLockDevice = _selected.Tag as Device;
                    }
                    else
                    {
                        //Active Device
                        _room.VolumeLockDevice = null;
                    }
                    NevoSmart.IsConfigDirty = true;
                }
            }
        }

        private void mute_Pressed(Button sender)
        {
            Helpers.AudioHelper.AudioClick();
            SendIRAction(MuteOutron);
        }

        private void mute_Released(Button sender)
        {
            StopIRAction();
        }

        /// <summary>
        /// Linear search by reference on the row Tag. It does nothing for null or for a device that
        /// has no row.
        /// </summary>
        private void SelectDevice(Device device)
        {
            if (device != null)
            {
                for (int i = 0; i < _devices.Count; ++i)
                {
                    if (_devices[i].Tag == device)
                    {
                        list_IndexSelected(i);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Sends only when the target has a non-empty code set; otherwise the press does nothing.
        /// </summary>
        private void SendIRAction(string pick)
        {
            Device device = GetSelectedDevice();
            if (device != null && !string.IsNullOrEmpty(device.CodeSet))
            {
                NevoActionManager.Singleton.SendIR(device, pick);
            }
        }

        private void StopIRAction()
        {
            Device device = GetSelectedDevice();

            if (device != null && !string.IsNullOrEmpty(device.CodeSet))
            {
                NevoActionManager.Singleton.StopIR(device);
            }
        }

        /// <summary>
        /// Every event rebuilds the list first. _activeDevice is set before SetDevices, so the
        /// rebuild already reflects the new device; then visibility depends on the kind of change.
        /// </summary>
        private void _room_DeviceChanged(Configuration.ChangeType change, Device device)
        {
            _activeDevice = device;
            if (_room != null)
            {
                SetDevices(_room.Devices);
            }
            else
            {
                SetDevices(null);
            }

            switch (change)
            {
                // Visible only if the new device has a code set. Assigning true still goes through
                // the Visible override, so an 'H' code set keeps the drawer hidden.
                case Configuration.ChangeType.Selection:
                    {
                        _activeDevice = device;
                        if ((_activeDevice != null) && (!string.IsNullOrEmpty(_activeDevice.CodeSet)))
                        {
                            Visible = true;
                        }
                        else
                        {
                            Visible = false;
                        }
                    }
                    break;

                // The drawer is hidden only when no devices remain in the room; otherwise
                // visibility is unchanged.
                case Configuration.ChangeType.Deleted:
                    {
                        _activeDevice = null;
                        if (_room == null || _room.Devices == null || _room.Devices.Length == 0)
                        {
                            Visible = false;
                        }
                        break;
                    }

                case Configuration.ChangeType.Updated:
                default:
                    {
                        _activeDevice = device;
                        break;
                    }
            }
            
            // Any device change also closes the drawer.
            Close();
        }

        /// <summary>
        /// North maps to volume up and South to volume down. Stop ends the IR action, and other
        /// directions are ignored.
        /// </summary>
        private void _wheel_StateChanged(Drawable sender, Direction dir)
        {
            switch (dir)
            {
                case Direction.Stop:
                    StopIRAction();
                    break;

                case Direction.North:
                    SendIRAction(VolumeUpOutron);
                    break;

                case Direction.South:
                    SendIRAction(VolumeDownOutron);
                    break;

                default:
                    break;
            }
        }

        protected override void AnimationFinished()
        {
            // The close arrow shows exactly when the drawer ended up open.
            _handleArrowClose.Visible = _isOpen;
        }

        protected override bool StopSlide(int newBounds)
        {
            // Sliding stops once the drawer's right edge fits inside the parent. For example, with
            // parent width 800 and drawer width 400, it stops at newBounds ≤ 400, and the close
            // arrow is shown at the same time.
            bool stop = newBounds + Width <= Parent.Width;
            _handleArrowClose.Visible = stop;
            return stop;
        }


        public override void Deactivated()
        {
            base.Deactivated();
            if (_room != null)
            {
                // Detaches from the room so later room events do not reach an inactive view.
                _room.DeviceChanged -= new Room.DeviceDelegate(_room_DeviceChanged);
            }
        }

        /// <summary>
        /// Clears and rebuilds the rows. Only devices with a code set are considered, and _room
        /// must be set when devices is non-empty. The room's lock device is always added, toggled
        /// and enabled. Other devices are added only when they have volume keys and the room is
        /// editable, so every added row is enabled.
        /// </summary>
        public void SetDevices(Device[] devices)
        {
            _devices.Clear();
            _selected = null;
            if (devices != null && devices.Length != 0)
            {
                Device lockDevice = _room.VolumeLockDevice;
                bool deviceAdded = false;
                var enabled = _room.IsEditable;
                for (int i = 0; i < devices.Length; ++i)
                {
                    if (!string.IsNullOrEmpty(devices[i].CodeSet))
                    {
                        if (lockDevice != devices[i])
                        {
                            bool itemEnables = (MasterControl.Instance.HasVolumeKeys(devices[i]) & enabled);
                            if (itemEnables)
                            {
                                VolumeItem item = new VolumeItem(
                                        _theme,
                                        devices[i],
                                        new Image(_theme[NevoTheme.ImageResource.radiobutton_off]),
                                        new Image(_theme[NevoTheme.ImageResource.radiobutton_on]),
                                        new Image(_theme[NevoTheme.ImageResource.vol_drawer_row]),
                                        itemEnables);
                                _devices.Add(item);
                            }
                        }
                        else
                        {
                            var item = new VolumeItem(
                                    _theme,
                                    lockDevice,
                                    new Image(_theme[NevoTheme.ImageResource.radiobutton_off]),
                                    new Image(_theme[NevoTheme.ImageResource.radiobutton_on]),
                                    new Image(_theme[NevoTheme.ImageResource.vol_drawer_row]),
                                    true);
                            item.Toggled = true;
                            _selected = item;
                            _devices.Add(item);                        
                        }
                        deviceAdded = true;
                    }
                }

                // The active-device row (null tag) goes to the top. deviceAdded becomes true for
                // any device with a code set, even one whose row was skipped. The row is toggled
                // only when no lock device exists.
                if (deviceAdded && (_activeDevice != null) && (!string.IsNullOrEmpty(_activeDevice.CodeSet)))
                {
                    VolumeItem item = new VolumeItem(
                                        _theme,
                                        null,
                                        new Image(_theme[NevoTheme.ImageResource.radiobutton_off]),
                                        new Image(_theme[NevoTheme.ImageResource.radiobutton_on]),
                                        new Image(_theme[NevoTheme.ImageResource.vol_drawer_row]),
                                        true);

                    if (lockDevice == null)
                    {
                        item.Toggled = true;
                        _selected = item;
                    }

                    _devices.Insert(0, item);
                }
            }

            // Pads with blank row images up to VolumeDisplayItems. For example, 2 rows get 4
            // spacers, while 7 rows get none and the list scrolls. Spacers are plain images, so
            // list_IndexSelected ignores them.
            if ((devices == null) || (_devices.Count < VolumeDisplayItems))
            {
                int spacers = VolumeDisplayItems - _devices.Count;
                for (int i = 0; i < spacers; ++i)
                {
                    _devices.Add(new Image(_theme[NevoTheme.ImageResource.vol_drawer_row]));
                }
            }
        }

        #endregion Methods        

        #region Classes (1)

        /// <summary>
        /// One list row: a background, an optional icon, a label and a right-aligned toggle. Tag
        /// holds the device, or null for the active-device row.
        /// </summary>
        protected class VolumeItem : Panel
        {
            private const int VerticalAllignedShift = 2;
            bool _itemEnabled = false;
            private Text _label;
            private Toggle _toggle;

            public VolumeItem(NevoTheme theme, Device d, Image up, Image dn, Image bg, bool enabled)
                : base(bg.Width, bg.Height)
            {
                var font =  theme.GetFontFor(NevoTheme.Elements.VolumeDrawer);
                _toggle = new Toggle(up, dn, null, null);
                Add(0, 0, bg);

                Tag = d;

                _label = null;
                
                // The active-device row shows only a localized label, with no icon.
                if (d == null)
                {
                    _label = new Text(font, NevoResourceManager.GetString("VolumeLock_ActiveDevice"));
                    Add(10, CenterY - _label.CenterY + VerticalAllignedShift, _label);
                }
                else
                {
                    _label = new Text(font, d.Label);
                    Image icon = null;

                    if (d.IsUCEDevice)
                    {
                        icon = theme.GetUCEActivitySmallIcon(d);
                    }
                    else
                    {
                        icon = theme.GetDeviceIcon(d.DeviceType);
                    }
                    // The icon is forced to 32×32. The label gets the remaining width: a 300-pixel
                    // row with a 40-pixel toggle leaves 300 − 32 − 40 − 25 = 203 pixels, wrapped
                    // to at most two lines.
                    icon.Width = 32;
                    icon.Height = 32;
                    _label.Width = Width - icon.Width - _toggle.Width - 25;
                    _label.SetMaxLines(2);

                    Add(10, (this.Height - icon.Height) / 2, icon);
                    Add(icon.Right + 10, CenterY - _label.CenterY + VerticalAllignedShift, _label);
                }
                // The toggle sits 5 pixels from the right edge and always starts unpressed;
                // callers set Toggled afterwards.
                Add(Width - _toggle.Width - 5, CenterY - _toggle.CenterY + VerticalAllignedShift, _toggle);
                _toggle.IsPressed = false;

                _label.Enabled = enabled;
                _toggle.Enabled = enabled;
                // list_IndexSelected reads this flag to decide whether the row can be selected.
                _itemEnabled = enabled;
            }

            public bool IsItemEnabled
            {
                get { return _itemEnabled; }
                set 
                { 
                    _itemEnabled = value; 
                }
            }

            /// <summary>
            /// Selection state is the toggle's pressed state itself, with no separate field.
            /// </summary>
            public bool Toggled
            {
                get { return _toggle.IsPressed; }
                set { _toggle.IsPressed = value; }
            }
        }

        #endregion Classes
    }
}
