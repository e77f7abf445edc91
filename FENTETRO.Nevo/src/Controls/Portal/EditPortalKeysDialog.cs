/*
 * Runs a dialog where the user assigns room devices to portal key groups. The
 * NevoPortalKeysSelector on the left reports which group was tapped, and the device list on the
 * right is rebuilt for that group. The channel, volume and transport groups each hold one device
 * in LockedTo, picked with radio buttons, while the power group holds any number of devices in
 * PowerToggles, picked with checkboxes. The constructor seeds both by matching QuicksetDevice
 * codesets against the default room's devices. Each change is checked by ValidateConfig and rolled
 * back if it fails, and callers read the result from LockedTo and PowerToggles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using com.fentetro.nevo.render;
using FENTETRO.Nevo.Config;
using FENTETRO.Services.Protocol.RemoteAPI;
using FENTETRO.Services;

namespace FENTETRO.Nevo.Controls.Portal
{
    public class EditPortalKeysDialog : DialogBox
    {
        #region Fields
        #region Mode definition
        /// <summary>
        /// FindDeviceSlot looks up the first character of a device codeset in these strings to
        /// choose a DeviceCode slot.
        /// </summary>
        private const string AUDIOModes = "ARMD";
        private const string STBModes = "CSN";
        private const string TVModes = "T";
        private const string PLAYBACKModes = "VY";
        #endregion
        private const int DialogHeight = 400;
        private const int DialogWidth = 600;
        private const int InsideDialogMargin = 5;
        private const int ItemCaptionToHintMargin = 2;
        private const int ItemRowHeight = 205;
        /// <summary>
        /// Subtracted from a DeviceItem's width, together with the icon and toggle widths, to size
        /// its label.
        /// </summary>
        private const int ItemRowTextLeftMargin = 25;
        private const int MinimumScreenHeight = 500;

        /// <summary>
        /// Index into LockedTo for the key group on screen. PortlKeyGroupSelected sets it, and it
        /// is read when the list is loaded or an item is chosen.
        /// </summary>
        private int lock_index;
        private readonly Config.Configuration _config;
        private NevoPortalKeyGroup _currentKeyGroup;
        /// <summary>
        /// The radio row currently toggled on for a group other than power. LoadDevices clears it.
        /// </summary>
        private DeviceItem _currentSelectedItem;
        private ListPanel _devicesList;
        private Label _labelHint;
        private NevoPortalKeysSelector _portalKeysSelector;
        private readonly ThemeManager _themes;
        #endregion // Fields      

        public EditPortalKeysDialog(ThemeManager themes, Config.Configuration config, QuicksetDevice[] devices)
            : base(themes.AppTheme, string.Empty, string.Empty, themes.AppTheme.CreateOkButton(), null, DialogWidth, DialogHeight)
        {
            // LockedTo and PowerToggles are created before the early returns, so they are non-null
            // even when no devices or room devices are given. LockedTo has four slots, which is
            // the range ValidateConfig walks.
            LockedTo = new Device[4];
            PowerToggles = new List<Device>();
            if (devices == null) { return; }

            // Matching uses the default room of MasterControl's configuration, while LoadDevices
            // later lists the devices from the config passed in.
            Device[] room_devices = MasterControl.Instance.Configuration.DefaultLocation.DefaultRoom.Devices;
            if (room_devices == null || room_devices.Length == 0) { return; }

            // Each lookup reads the QuicksetDevice at the index of its DeviceCode. It yields the
            // first room device whose short codeset equals that entry's Tag, or null.
            LockedTo[(int)DeviceCode.Channel] = (_match_string_to_dev(devices, room_devices, DeviceCode.Channel));
            LockedTo[(int)DeviceCode.Volume] = (_match_string_to_dev(devices, room_devices, DeviceCode.Volume));
            LockedTo[(int)DeviceCode.Transport] = (_match_string_to_dev(devices, room_devices, DeviceCode.Transport));

            // Entries from index 3 onward are treated as power devices. The Contains check keeps a
            // room device from being added twice when several entries match it, so a six-entry
            // array adds at most three devices here.
            if (devices != null && devices.Length > 3)
            {
                for (int i = 3; i < devices.Length; i++)
                {
                    Device de = _match_string_to_dev(devices[i], room_devices);
                    if (de != null && !PowerToggles.Contains(de))
                    { PowerToggles.Add(de); }
                }
            }
            _themes = themes;
            _config = config;

            // Key group selector
            this._portalKeysSelector = new NevoPortalKeysSelector(this._themes.AppTheme);

            // The hint starts as a generic prompt. PortlKeyGroupSelected replaces it with text
            // naming the chosen group.
            Text labelFont = new Text(this._themes.AppTheme.GetFont(14), NevoResourceManager.GetString("EditPortalKeys_Hint"));
            this._labelHint = new Label(labelFont, 270, 66);
            this._labelHint.Truncate = false;
            this._labelHint.SetMaxLines(2);
            this._labelHint.LabelAlignnment = Alignment.Left | Alignment.CenterVertical;
            base.Add (20, 75, this._labelHint);

            base.Add (20, 120, this._portalKeysSelector); 

            Image img = new Image(_theme[NevoTheme.ImagePortal.vertical_devider]);
            img.Height = 325;
            base.Add(305, 70, img);

            // Devices List
            this._devicesList = new ListPanel(270, 320, Orientation.Vertical);
            base.Add(315, 65, this._devicesList);
            
            // The list shows unsorted 260-by-72 rows without a scroll bar. CreateDeviceItem reads
            // ItemSize to size each row, so it is set before any item is created.
            this._devicesList.Divider = new Image(_theme[NevoTheme.Setup.line_seperator]);
            this._devicesList.ItemSize = new System.Drawing.Size(260, 72);
            this._devicesList.Padding = 0;
            this._devicesList.AllowSorting = false;
            this._devicesList.ClipControls = true;
            this._devicesList.ShowScrollBar = false;
            this._devicesList.IndexSelected += new IntDelegate(this.DeviceItemSelected);
            this._title.Value = NevoResourceManager.GetString("EditPortalKeys");
            this._title.X = base.CenterX - this._title.CenterX;
            this._ok.Visible = false;

            // Nothing is listed until the selector raises KeyGroupSelected, which runs
            // PortlKeyGroupSelected and then LoadDevices.
            _portalKeysSelector.KeyGroupSelected += new NevoPortalKeysSelector.PortalKeyGroupSelected(PortlKeyGroupSelected);
        }
        #region Properties
        public Device[] LockedTo
        {
            get;
            set;
        }

        public List<REC_MODE_SETUP> ModeRecords
        {
            get;
            set;
        }

        public KeyMacro PowerKey
        {
            get;
            set;
        }

        public List<Device> PowerToggles
        {
            get;
            set;
        }

        public USER_RECORD PowerUserRecord
        {
            get;
            set;
        }
       
        public List<USER_RECORD> UserRecords
        {
            get;
            set;
        }

        /// <summary>
        /// Only the setter is overridden. It shows or hides the options area and the title.
        /// </summary>
        public override bool Visible
        {
            set
            {
                this._options.Visible = value;
                this._title.Visible = value;
            }
        }
        #endregion

        #region Methods
     
        /// <summary>
        /// Power rows use checkbox images, matching the many-device PowerToggles list; the other
        /// groups use radio images. The choice reads _currentKeyGroup, so that field must be set
        /// before LoadDevices calls this.
        /// </summary>
        private DeviceItem CreateDeviceItem(Device device)
        {
            Image up = null;
            Image dn = null;
            if (this._currentKeyGroup == NevoPortalKeyGroup.Power)
            {
                up = new Image(this._themes.AppTheme[NevoTheme.ImageResource.checkbox]);
                dn = new Image(this._themes.AppTheme[NevoTheme.ImageResource.checkbox_on]);
            }
            else
            {
                up = new Image(this._themes.AppTheme[NevoTheme.ImageResource.radiobutton_off]);
                dn = new Image(this._themes.AppTheme[NevoTheme.ImageResource.radiobutton_on]);
            }
            return new DeviceItem(this._themes.AppTheme, device, up, dn, this._devicesList.ItemSize.Width, _devicesList.ItemSize.Height);
        }
        
        private void DeviceItemSelected(int index)
        {
            // Out-of-range indices, including -1, are ignored.
            if (index < 0 || index >= this._devicesList.Count) { return; }

            DeviceItem itm = _devicesList[index] as DeviceItem;
            // make sure user hasn't just chosen the same exact device
            if (this._currentSelectedItem != null && 
                this._currentSelectedItem == itm && 
                this._currentKeyGroup != NevoPortalKeyGroup.Power)
            {
                return;
            }

            // In the power group, each tap flips the row's device in PowerToggles and flips the
            // row's toggle. An addition is validated and undone on failure. A removal skips
            // validation because it cannot raise the distinct count.
            if (_currentKeyGroup == NevoPortalKeyGroup.Power)
            {
                Device d = ((Device)_devicesList[index].Tag);
                if (itm.Toggled)
                {
                    PowerToggles.Remove(d);
                    itm.Toggled = !itm.Toggled;
                }
                else
                {
                    PowerToggles.Add(d);
                    itm.Toggled = !itm.Toggled;                        
                    
                    if (!ValidateConfig())
                    {
                        PowerToggles.Remove(d);
                        itm.Toggled = !itm.Toggled;
                        return;
                    }
                }
            }
            else
            {
                // In the other groups, the slot's previous device is kept so it can be restored.
                // On success the old row is unchecked and the new one checked; on failure the slot
                // reverts and no row changes.
                Device d = this.LockedTo[lock_index];

                LockedTo[lock_index] = (Device)_devicesList[index].Tag;
                if (ValidateConfig())
                {
                    if (this._currentSelectedItem != null) { this._currentSelectedItem.Toggled = false; }
                    if (itm != null)
                    {
                        itm.Toggled = true;
                        this._currentSelectedItem = itm;
                    }
                }
                else
                {
                    LockedTo[lock_index] = d;
                }
            }            
        }        
     
        /// <summary>
        /// Returns -1 for a null or empty codeset or for a first character found in none of the
        /// four strings. The TV and STB strings both map to the Channel slot. For example, a
        /// codeset starting with 'V' is found in PLAYBACKModes and gives the Transport slot.
        /// </summary>
        private int FindDeviceSlot(string codeset)
        {
            int slot = -1;
            if (!string.IsNullOrEmpty(codeset))
            {
                string key = codeset.Substring(0, 1);
                if (TVModes.Contains(key))
                {
                    slot = (int)DeviceCode.Channel;
                }
                else if (STBModes.Contains(key))
                {
                    slot = (int)DeviceCode.Channel;
                }
                else if (AUDIOModes.Contains(key))
                {
                    slot = (int)DeviceCode.Volume;
                }
                else if (PLAYBACKModes.Contains(key))
                {
                    slot = (int)DeviceCode.Transport;
                }
            }
            return slot;
        }

        /// <summary>
        /// To verify that the keys don't control 8 or more distinct devices
        /// </summary>
        /// <returns></returns>
        private Boolean ValidateConfig()
        {
            // Collects the non-null LockedTo slots and every power toggle, then removes
            // duplicates, so a device used by several groups counts once. Example: three different
            // locked devices plus four power toggles, one of which is also locked, give six
            // distinct devices and pass, while eight distinct devices fail.
            List<Device> _foundD = new List<Device>();
            for (int i = 0; i < 4; i++)
            {
                if (LockedTo[i] != null) _foundD.Add(LockedTo[i]);
            }
            for (int i = 0; i < PowerToggles.Count; i++)
            {
                _foundD.Add(PowerToggles[i]);
            }
            return (_foundD.Distinct().Count() < 8);
        }
        
        private void LoadDevices()
        {
            int index = 0;
            this._devicesList.Clear();
            this._currentSelectedItem = null;
            if(this._config != null && this._config.DefaultLocation.DefaultRoom != null )
            {
                Device[] roomDevices = this._config.DefaultLocation.DefaultRoom.Devices;

                if (roomDevices != null)
                {
                    // Non-ghosted devices are packed to the front of an array as long as the room
                    // list. The trailing slots stay null and are skipped below.
                    Device[] selectedDevice = new Device[roomDevices.Length];
                    foreach (Device d in roomDevices)
                    {
                        if (!d.IsGhostedDevice)
                        {
                            selectedDevice[index] = d;
                            index++;
                        }
                    }
                    foreach (Device dev in selectedDevice)
                    {
                        if (dev != null)
                        {
                            DeviceItem item = this.CreateDeviceItem(dev);
                            this._devicesList.Add(item);
                            // Radio groups mark the row whose device sits in the LockedTo slot and
                            // remember it as the current item. The power group checks every row
                            // whose device is in PowerToggles.
                            if (this._currentKeyGroup != NevoPortalKeyGroup.Power)
                            {
                                if (LockedTo[lock_index] == dev)
                                {
                                    this._currentSelectedItem = item;
                                    item.Toggled = true;
                                }
                            }
                            else
                            {
                                if (PowerToggles.Contains(dev)) { item.Toggled = true; }
                            }
                        }
                    }
                }
            }
        }

        private void PortlKeyGroupSelected(NevoPortalKeyGroup keyGroup)
        {
            string itemText = "";
            // _currentKeyGroup and lock_index are set before LoadDevices runs, because it reads
            // both. A group without a case below leaves itemText empty and lock_index unchanged.
            _currentKeyGroup = keyGroup;
            switch (keyGroup)
            {
                case NevoPortalKeyGroup.Power:
                    itemText = NevoResourceManager.GetString("EditPortalKeys_PowerKey");
                    lock_index = (int)DeviceCode.Power;
                    break;
                case NevoPortalKeyGroup.Channel:
                    itemText = NevoResourceManager.GetString("EditPortalKeys_ChannelKeys");
                    lock_index = (int)DeviceCode.Channel;
                    break;
                case NevoPortalKeyGroup.Transport:
                    itemText = NevoResourceManager.GetString("EditPortalKeys_TransportKeys");
                    lock_index = (int)DeviceCode.Transport;
                    break;
                case NevoPortalKeyGroup.Volume:
                    itemText = NevoResourceManager.GetString("EditPortalKeys_VolumeKeys");
                    lock_index = (int)DeviceCode.Volume;
                    break;
            }
            LoadDevices();
            this._labelHint.Value = string.Format(NevoResourceManager.GetString("EditPortalKeys_SelectKeyGroup"), itemText);
        }

        /// <summary>
        /// Find back the device with the requested function.
        /// There may be no device with the requested tag.
        /// </summary>
        /// <param name="devices"></param>
        /// <param name="room_devices"></param>
        /// <param name="dc"></param>
        /// <returns>null if no match, or the Device object if match.</returns>
        private static Device _match_string_to_dev(QuicksetDevice[] devices, Device[] room_devices, DeviceCode dc)
        {
            // Returns null when the array is null or has no entry at this code's index. The
            // entry's Tag and each room device's CodeSet are compared after ConvertCodesetToShort.
            // Devices without a CodeSet are skipped, and the first match in room order wins.
            if (devices == null || devices[(int)dc] == null)
            { return null; }

            
            IEnumerable<Device> ii = room_devices.Where((Device d) =>
            {
                if (d.CodeSet == null) { return false; }
                return (DeviceTypeHelper.ConvertCodesetToShort(d.CodeSet) == 
                        DeviceTypeHelper.ConvertCodesetToShort(devices[(int)dc].Tag));
            });

            if (ii != null && ii.Count() != 0)
            { return ii.First(); }
            else
            { return null; }
        }

        /// <summary>
        /// Single-device form of the lookup, used for the power entries. It returns null for a null
        /// device and otherwise the first room device whose short codeset matches.
        /// </summary>
        private static Device _match_string_to_dev(QuicksetDevice device, Device[] room_devices)
        {
            if (device == null)
            { return null; }


            IEnumerable<Device> ii = room_devices.Where((Device d) =>
            {
                if (d.CodeSet == null) { return false; }
                return (DeviceTypeHelper.ConvertCodesetToShort(d.CodeSet) ==
                        DeviceTypeHelper.ConvertCodesetToShort(device.Tag));
            });

            if (ii != null && ii.Count() != 0)
            { return ii.First(); }
            else
            { return null; }
        }

        public override void Close(PopupResult r)
        {
            base.Close(r);
        }
        #endregion // Methods

        #region class DeviceItem

        /// <summary>
        /// A list row showing the device icon, its label and a toggle. The device is stored in Tag,
        /// which the dialog reads on selection.
        /// </summary>
        protected class DeviceItem : Panel
        {
            #region Fields
            private const int VerticalAllignedShift = 2;
            private Text _label;
            private Toggle _toggle;
            #endregion // Fields

            #region Constructor
            public DeviceItem(NevoTheme theme, Device d, Image up, Image dn, int width, int height)
                : base(width, height)
            {
                GLFont f = theme.GetFontFor(NevoTheme.Elements.VolumeDrawer);

                this._toggle = new Toggle(up, dn, null, null);
                base.Tag = d;                
                this._label = new Text(f, d.Label);
                Image icon = theme.GetDeviceIcon(d.DeviceType);
                icon.Width = 32;
                icon.Height = 32;

                // The label gets the width left after the 32-pixel icon, the toggle and
                // ItemRowTextLeftMargin. With the dialog's 260-pixel rows, that is 203 minus the
                // toggle width.
                this._label.Width = this.Width - icon.Width - this._toggle.Width - ItemRowTextLeftMargin;
                this._label.SetMaxLines(2);

                // The icon sits 10 pixels in and is centred vertically. The label and toggle are
                // centred and then shifted down by VerticalAllignedShift, and the toggle ends 5
                // pixels from the right edge.
                base.Add(10, (this.Height - icon.Height) / 2, icon);
                base.Add(icon.Right + 10, this.CenterY - this._label.CenterY + VerticalAllignedShift, this._label);
                base.Add(this.Width - this._toggle.Width - 5, this.CenterY - this._toggle.CenterY + VerticalAllignedShift, this._toggle);
                this._toggle.IsPressed = false;
            }
            #endregion // Constructor

            #region Property
            public bool Toggled
            {
                get { return this._toggle.IsPressed; }
                set { this._toggle.IsPressed = value; }
            }
            #endregion // Property            

            #region Overrides
            /// <summary>
            /// A press on the row flips its toggle and reports the event as handled.
            /// </summary>
            public override bool HandleDown(int x, int y)
            {
                this._toggle.IsPressed = !this._toggle.IsPressed;
                return true;
            }
            #endregion // Overrides
        }

        #endregion // Class DeviceItem
    }
}
