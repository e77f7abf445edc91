/*
 * Shows a combo-style button that opens a grouped drop-down list of devices, with one group per
 * bound room after a leading header group for the active device. Bind filters the rooms and builds
 * the groups. The control converts between the list's flat SelectedIndex, its (group, item) point
 * and a Device, shifting the room position by one to account for the header group. Any selection
 * change, whether from the list or from SelectedDevice or SelectedIndex, refreshes the button's
 * icon and label through UpdateButton and records _lastSelectedIndex. Bind must run before
 * SelectedDevice is used, because both of its accessors enumerate _rooms.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using FENTETRO.Nevo.Config;
using FENTETRO.NevoCommon.Diagnostic;
using com.fentetro.nevo.render;
using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;

namespace FENTETRO.Nevo.Controls.Settings
{
    public class DeviceSelector : Panel
    {
        #region Consts

        /// <summary>
        /// Side length given to the icon that is copied onto the combo button.
        /// </summary>
        private const int IconSize = 32;
        private const int ItemHeight = 50;
        private const int TRUNC_WIDTH = 265;

        #endregion

        #region Fields

        private Button _button;
        /// <summary>
        /// Last index chosen through SelectedIndex or the list, starting at -1 for no choice yet;
        /// the SelectedDevice getter falls back to it when the drop-down reports -1.
        /// </summary>
        private int _lastSelectedIndex = -1;
        private GroupedDropDownButton _groupedDropDownButton;
        /// <summary>
        /// Filtered view set by Bind; null until Bind has run.
        /// </summary>
        private IEnumerable<Room> _rooms;
        private ThemeManager _themes;

        #endregion

        #region Constructors

        /// <summary>
        /// The height comes from the theme's combo left-edge image, so the control is exactly one
        /// combo button tall.
        /// </summary>
        public DeviceSelector(ThemeManager themes, int width, Alignment popupAlignment)
            : base(width, themes.AppTheme[NevoTheme.Setup.combo1left].Height)
        {
            _themes = themes;
            _groupedDropDownButton = new GroupedDropDownButton(themes);
            
            // init button 
            _button = themes.AppTheme.CreateComboboxButton(Width, 14, Alignment.Near);
            _button.Label = string.Empty;
            
            _button.Margin = 10;
            _button.Padding = 5;
            _button.HorizontalAlignment = Alignment.Near;
            // Leaves 20 pixels of the width outside the label; UpdateButton uses the same figure
            // and also subtracts the icon width when an icon is shown.
            _button.TextControl.Width = Width - 20;

            _button.Clicked += _button_Clicked;

            Width = _button.Width;

            // setup dropdown 
            _groupedDropDownButton.AllowSorting = false;
            _groupedDropDownButton.ListAligment = popupAlignment;
            _groupedDropDownButton.Width = Width;
            _groupedDropDownButton.ShowSelection = false;
            _groupedDropDownButton.ShowProxy = false;
            _groupedDropDownButton.MenuClosed += _groupedDropDownButton_MenuClosed;
            _groupedDropDownButton.IndexSelected += _list_IndexSelected;

            _groupedDropDownButton.DefaultItemHeight = ItemHeight;

            // The drop-down is added before the button, and its list is then placed at Y = Height
            // so it opens directly below the button.
            Add(0, 0, _groupedDropDownButton);
            Add(0, 0, _button);

            _groupedDropDownButton.X = 0;
            _groupedDropDownButton.Y = Height;
        }

        #endregion

        #region Properties

        public int MaximumItemWidth
        {
            get { return _groupedDropDownButton.MaximumItemWidth; }
            set { _groupedDropDownButton.MaximumItemWidth = value; }
        }

        public Device SelectedDevice
        {
            get
            {
                // Materialised once so the room lookup below indexes a list instead of re-running
                // the lazy filter from Bind.
                var rr = _rooms.ToList();

                if (SelectedIndex == -1 && _lastSelectedIndex > -1)
                {
                    SelectedIndex = _lastSelectedIndex;
                }

                // A flat index of -1 means no selection and 0 is the first entry, the
                // active-device header; neither maps to a device.
                if (SelectedIndex <= 0)
                {
                    return null;
                }

                // The group index X counts the header group at 0, so subtracting 1 gives the
                // position in _rooms. This assumes _rooms and the shown groups are in the same
                // order with nothing skipped; rooms with empty labels are left out of both the
                // groups and _rooms.
                int roomIndex = _groupedDropDownButton.SelectedGroupAndItemIndex.X - 1; // -1 is due to the active device group
                var neededRoom = rr[roomIndex];
                // The item index counts only devices with a code set, the same filter used to
                // build the list entries. Example: with rooms A (2 devices) and B (1 device),
                // point (2, 0) gives roomIndex 1, which is room B, and its first code-set device.
                int deviceIndex = _groupedDropDownButton.SelectedGroupAndItemIndex.Y;

                return GetRoomDevices(neededRoom).ToList()[deviceIndex];
            }
            set
            {
                // Null selects point (0, 0), the header group, and then re-reads the flat index so
                // that the button and _lastSelectedIndex follow.
                if (value == null)
                {
                    _groupedDropDownButton.SetSelectedIndex(new Point(0, 0));
                    SelectedIndex = _groupedDropDownButton.SelectedIndex;
                    return;
                }

                // Only rooms kept by Bind's filter count here, so a device that sits in an
                // unlabelled room is rejected as well.
                if (_rooms.Any(f => f.Devices.Contains(value)) == false)
                {
                    throw new ArgumentException("You are trying to set device current collection of rooms isn't contains. Rebind your room data with devices you are trying to set.");
                }

                var ptIndex = GetDeviceIndex(value);
                _groupedDropDownButton.SetSelectedIndex(ptIndex);
                // Passing the list's own flat index through SelectedIndex refreshes the button and
                // stores _lastSelectedIndex.
                SelectedIndex = _groupedDropDownButton.SelectedIndex;
            }
        }

        public int SelectedIndex
        {
            get { return _groupedDropDownButton.SelectedIndex; }
            set
            {
                // Recorded before forwarding so the SelectedDevice getter can fall back to it.
                _lastSelectedIndex = value;
                _groupedDropDownButton.SelectedIndex = value;

                UpdateButton(value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds one list entry: a transparent background 10 pixels narrower than the control, a
        /// square icon 3 pixels shorter than the control height, and a truncated label. The Tag
        /// carries the Device.
        /// </summary>
        private Button CreateDeviceItem(Device device)
        {
            var bg = new Shape(Width - 10, Height, ShapeType.Rectangle, Color.Transparent);
            var icon = new Image(_themes.AppTheme.GetDeviceIcon(device.DeviceType).Texture);
            icon.Width = Height - 3;
            icon.Height = Height - 3;
            var textButton = new Text(_themes.AppTheme.GetFont(14), device.Label, bg.Width);
            textButton.Truncate = true;
            textButton.MaxLength = bg.Width;
            var item = new Button(bg, null, icon, textButton) {Padding = 5, Margin = 15, VerticalAlignment = Alignment.Stretch, HorizontalAlignment = Alignment.Near, Tag = device};

            return item;
        }

        private void FireIndexSelected(int i)
        {
            if (IndexSelected != null)
            {
                IndexSelected(i);
            }
        }

        private Point GetDeviceIndex(Device device)
        {
            int roomIndex = 0;
            int deviceIndex = 0;

            try
            {
                // Single throws if no bound room contains the device, or if more than one does;
                // the catch then logs the error and (0, 0) is returned, the same point as a null
                // selection.
                var neededRoom = _rooms.Single(f => f.Devices.Any(k => k == device));
                var devices = GetRoomDevices(neededRoom);

                // Adding 1 skips the header group. deviceIndex counts only devices with a code
                // set, so a device without one yields -1.
                roomIndex = _rooms.ToList().IndexOf(neededRoom) + 1;
                deviceIndex = devices.ToList().IndexOf(device);


            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }

            return new Point(roomIndex, deviceIndex);
        }

        /// <summary>
        /// Returns the room's devices that have a non-empty CodeSet, or null when the room or its
        /// device collection is null. The Where is deferred, so the filter runs each time the
        /// result is enumerated.
        /// </summary>
        private static IEnumerable<Device> GetRoomDevices(Room room)
        {
            if (room != null && room.Devices != null)
            {
                try
                {
                    return room.Devices.Where(f => string.IsNullOrEmpty(f.CodeSet) == false);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }
            return null;
        }

        private List<KeyValuePair<string, List<Drawable>>> GetRoomDevicesPairs(IEnumerable<Room> rooms)
        {
            var result = new List<KeyValuePair<string, List<Drawable>>>();
            // The header goes in first with no items, which makes it group 0 and flat index 0.
            result.Add(new KeyValuePair<string, List<Drawable>>(NevoResourceManager.GetString("txt_ActiveDevice"), null));

            if (rooms != null)
            {
                foreach (var room in rooms)
                {
                    // A room without a label, or without any code-set device, produces no group;
                    // this matches the filter Bind puts on _rooms.
                    if (room != null && string.IsNullOrEmpty(room.Label) == false)
                    {
                        var devices = GetRoomDevices(room);

                        if (devices != null && devices.Count() > 0)
                        {
                            // The Cast turns the Button items into Drawables to fit the
                            // List<Drawable> value of the pair.
                            var roomDevices = devices
                                .Select(f => CreateDeviceItem(f))
                                .Cast<Drawable>()
                                .ToList();

                            if (roomDevices != null && roomDevices.Count > 0)
                            {
                                result.Add(new KeyValuePair<string, List<Drawable>>(room.Label, roomDevices));
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Mirrors entry i of the flat list on the combo button. A device entry supplies its icon
        /// and label, a group caption supplies its label with no icon, and an out-of-range index
        /// clears the button.
        /// </summary>
        private void UpdateButton(int i)
        {
            var item = GetItem(i);
            if (item != null)
            {
                if (item is Button)
                {
                    var selectedDevice = item as Button;
                    if (selectedDevice.Icon != null)
                    {
                        _button.Icon = selectedDevice.Icon.Clone() as Drawable;
                        _button.Icon.Width = IconSize;
                        _button.Icon.Height = IconSize;
                        // Example: with a Width of 300 and the 32-pixel icon, the label gets 300 -
                        // 20 - 32 = 248 pixels.
                        _button.TextControl.Width = Width - 20 - _button.Icon.Width;
                    }
                    else
                    {
                        _button.Icon = null;
                        _button.TextControl.Width = Width - 20;
                    }

                    _button.Label = selectedDevice.Label;

                }
                else if (item is GroupedDropDownButton.GroupCaption)
                {
                    var group = item as GroupedDropDownButton.GroupCaption;
                    _button.Icon = null;
                    _button.Label = group.Label;
                }
            }
            else
            {
                _button.Icon = null;
                _button.Label = string.Empty;
            }
        }

        #endregion

        #region "Events of rendered items"

        /// <summary>
        /// Raised when an item is selected
        /// </summary>
        public event IntDelegate IndexSelected;

        void _button_Clicked(Button sender)
        {
            ShowDropDown(!_groupedDropDownButton.IsDropDownVisible);

            // mirror the drop down visibility on the button state
            _button.IsPressed = _groupedDropDownButton.IsDropDownVisible;
        }

        void _groupedDropDownButton_MenuClosed(PopupResult result)
        {
            // Releases the button whenever the list reports that it has closed, so the button does
            // not stay pressed.
            _button.IsPressed = false;
        }

        protected void _list_IndexSelected(int i)
        {
            // Acts only when the list's current entry is not a group caption, or when the header
            // entry (i == 0) is picked. Picking any other room's caption leaves the button,
            // _lastSelectedIndex and IndexSelected untouched.
            if (!(_groupedDropDownButton[_groupedDropDownButton.SelectedIndex] is GroupedDropDownButton.GroupCaption) || i == 0)
            {
                _lastSelectedIndex = i;
                UpdateButton(i);
                
                if (IndexSelected != null)
                {
                    IndexSelected(i);
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// _rooms keeps every labelled room with at least one device that has a code set, the
        /// same rooms the list shows as groups, so room indexes line up. The Where is lazy, so
        /// it is evaluated again each time _rooms is used.
        /// </summary>
        public void Bind(IEnumerable<Room> rooms)
        {
            _rooms = rooms.Where(f => string.IsNullOrEmpty(f.Label) == false && f.Devices.Any(k => string.IsNullOrEmpty(k.CodeSet) == false));

            // The groups are built from the unfiltered rooms; GetRoomDevicesPairs applies the
            // equivalent label and code-set checks itself.
            var dataSource = GetRoomDevicesPairs(rooms).ToList();
            if (dataSource.Count > 0)
            {
                _groupedDropDownButton.SetList(dataSource);
            }
        }

        public Drawable GetItem(int index)
        {
            // Indexes outside 0..Count-1 return null, which UpdateButton treats as an empty
            // selection.
            if (index >= 0 && index < _groupedDropDownButton.Count)
            {
                return _groupedDropDownButton[index];
            }
            return null;
        }

        public void ShowDropDown(bool show)
        {
            _groupedDropDownButton.ShowDropDown(show);
        }

        #endregion
    }
}
