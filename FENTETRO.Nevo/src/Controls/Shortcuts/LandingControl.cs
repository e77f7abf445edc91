/*
 * Lets the user choose where a recorded shortcut ends. A landing menu offers either nothing or a
 * device submenu; the device menu lists every device that has a code set, behind a Back entry.
 * Both menus sit at the same spot over a shared background, and ActiveMenu switches between them
 * through their visibility. Picking an end state raises LandingSelected with the target type and,
 * for a device, its registration number, while Bind restores a Shortcut's saved choice or selects
 * the visible menu's default entry.
 */
using System;
using System.Collections.Generic;
using FENTETRO.Nevo.Abstract.View;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls.ActionList;
using FENTETRO.Nevo.Interfaces;
using FENTETRO.Services;

namespace FENTETRO.Nevo.Controls.Shortcuts {
    public class LandingControl : ShortcutStepViewBase,
        IBindToObject<Shortcut> {
        #region Properties

        /// <summary>
        /// Starts empty, so the device menu built in the constructor holds only Back until
        /// DeviceList is set.
        /// </summary>
        private Device[] _devices;
        private ActionList<LandingListItem> _landingMenu;
        private ActionList<LandingListItem> _deviceMenu;

        public event EventHandler <LandingEventArgs> LandingSelected;

        #endregion Properties

        public LandingControl ( NevoTheme theme, int width = 600, int height = 500 )
            : base(width, height) {
            // Height of the menu area; the background, content shape and both menus are sized to
            // it.
            var contentHeight = 300;
            _theme = theme;
            _devices = new Device[0];
            var txtRecorded = new com.fentetro.nevo.render.Text(theme.GetFont(14), NevoResourceManager.GetString("LandingRecorded"));
            txtRecorded.Tint = NevoTheme.LandingCaptionTextColor;
            AddControl(txtRecorded, com.fentetro.nevo.render.Alignment.Left,
                com.fentetro.nevo.render.Alignment.Center);

            _txtAfter = new com.fentetro.nevo.render.Text(theme.GetFont(14), NevoResourceManager.GetString("LandingAfter"));
            _txtAfter.Tint = NevoTheme.LandingTextColor;
            Add((width - _txtAfter.Width)/2, txtRecorded.Height + 5, _txtAfter);

            int menuOffset = _txtAfter.Y + _txtAfter.Height + 10;

            var background = theme.CreateSelectListBackground(width, contentHeight);
            // Half of the amount by which the background exceeds the content, used to centre the
            // background around it: a 640-wide background for 600-wide content gives offsetX 20,
            // so it is placed at X -20.
            var offsetX = (background.Width - width)/2;
            var offsetY = (background.Height - contentHeight)/2;
            Add(-offsetX, menuOffset, background);

            var contentBkgr = new com.fentetro.nevo.render.Shape(width, contentHeight,
                com.fentetro.nevo.render.ShapeType.RoundedRectangle,
                NevoTheme.LandingItemBackgroundColor);
            Add(0, menuOffset + offsetY, contentBkgr);


            // Both menus are added at the same point, and only one is visible at a time.
            _landingMenu = InitMenu(contentHeight);
            Add(0, menuOffset + offsetY, _landingMenu);

            _deviceMenu = InitDeviceMenu(contentHeight);
            _deviceMenu.DrawScrollPosition = true;
            Add(0, menuOffset + offsetY, _deviceMenu);


        }

        public ShortcutLandingMenu ActiveMenu {
            get {
                // Derived from visibility alone: a hidden landing menu means the device menu is
                // active.
                return !_landingMenu.Visible ? ShortcutLandingMenu.Device : ShortcutLandingMenu.Landing;
            }
            set {
                // first is true only for the device menu; any value other than the two members
                // throws.
                var first = false;
                switch (value) {
                    case ShortcutLandingMenu.Landing:
                        first = false;
                        break;
                    case ShortcutLandingMenu.Device:
                        first = true;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value");
                }
                _deviceMenu.Visible = first;
                _landingMenu.Visible = !first;
            }
        }

        public Device[] DeviceList {
            set {
                // Rebuilds the device entries from the new array and pushes them into the existing
                // list rather than creating a new one.
                _devices = value;
                List<ListItemData> data = InitDeviceListData();
                _deviceMenu.UpdateListData(data);
            }
        }

        public override string Header {
            get {
                return NevoResourceManager.GetString("CustomizeHeader");
            }
        }

        #region Private Methods

        /// <summary>
        /// Back comes first, tagged Landing and routed to onSelectDevice, so it switches menus
        /// instead of ending the shortcut; each device entry is tagged with its registration number
        /// for onLandingAction.
        /// </summary>
        private List<ListItemData> InitDeviceListData () {
            var deviceListData = new List<ListItemData> {
                new ListItemData {
                    Action = onSelectDevice, Tag = ShortcutLandingMenu.Landing, Enabled = true,
                    Icon = NevoTheme.ImageResource.button_setup_back,
                    Text = NevoStringManager.GetResourceString("Bt_Back"),
                    HasSubmenu = false, Width = Width, Height = 75, Theme = _theme
                }

            };
            foreach (Device d in _devices) {
                // Devices without a code set are left out of the list.
                if (d.CodeSet == null) {
                    continue;
                }
                deviceListData.Add(new ListItemData {
                    Action = onLandingAction, Enabled = true
                    , Icon = _theme.GetDeviceIconType(d.DeviceType), Text = d.Label, Width = Width
                    , Height = 75
                    , Tag = d.RegistrationNumber, Theme = _theme
                });
            }
            // Back is always present, so the list is never empty; when no device qualifies, Back
            // itself gets the IsLast mark.
            deviceListData[deviceListData.Count - 1].IsLast = true;
            return deviceListData;
        }

        private ActionList<LandingListItem> InitDeviceMenu ( int height ) {
            List<ListItemData> deviceListData = InitDeviceListData();
            // Starts hidden, so the landing menu is the active one after construction.
            return new ActionList<LandingListItem>(_theme, deviceListData, Width, height) { Visible = false };
        }

        private ActionList<LandingListItem> InitMenu ( int height ) {
            // The first entry opens the device submenu through its Device tag; the second ends the
            // shortcut with EndStateType.None and is the menu's last entry.
            var listItemData = new List<ListItemData> {
                new ListItemData {
                    Action = onSelectDevice,Tag = ShortcutLandingMenu.Device, Enabled = true
                    , Icon = NevoTheme.DeviceIcons.living, Text = NevoStringManager.GetResourceString("LandingDevice")
                    , HasSubmenu = true, Width = Width, Height = 75, Theme = _theme
                }
                , new ListItemData {
                    Action = onLandingAction, Enabled = true, Icon = null
                    , Text = NevoStringManager.GetResourceString("LandingNothing"), Width = Width, Height = 75, Theme = _theme
                    , Tag = EndStateType.None, IsLast = true
                }
            };
            return new ActionList<LandingListItem>(_theme, listItemData, Width, height);
        }

        private NevoTheme _theme;
        private com.fentetro.nevo.render.Text _txtAfter;

        private void onLandingAction ( ListItem sender ) {
            // In the device menu the tag is an int registration number, so the target is always
            // Device; in the landing menu the tag is an EndStateType whose name is parsed back
            // case-sensitively.
            var target = ActiveMenu == ShortcutLandingMenu.Device
                ? EndStateType.Device
                : (EndStateType) Enum.Parse(typeof (EndStateType), sender.Tag.ToString(), false);
            int? deviceTarget = null;
            if (ActiveMenu == ShortcutLandingMenu.Device) {
                // For example, an entry tagged 17 gives TargetDevice 17; for landing targets
                // TargetDevice stays null.
                deviceTarget = int.Parse(sender.Tag.ToString());
            }
            if (LandingSelected != null) {
                LandingSelected(this, new LandingEventArgs() {
                    Target = target,
                    TargetDevice = deviceTarget
                });
            }
        }

        private void onSelectDevice ( ListItem sender ) {
            ShortcutLandingMenu menuType;
            // Switches menus only when the tag names a ShortcutLandingMenu member; any other tag
            // is ignored.
            if (sender.Tag != null && Enum.TryParse(sender.Tag.ToString(), out menuType)) {
                ActiveMenu = menuType;
            }
        }

        #endregion Private Methods

        #region Binding Data

        /// <summary>
        /// With a saved end state, the device menu is shown only for a Device target and the
        /// landing menu otherwise, and the entry matching the saved choice is selected.
        /// </summary>
        public void Bind (Shortcut target) {
            if (target.EndState != null) {
                // has already selected devices
                _deviceMenu.Visible = target.EndState.Target == EndStateType.Device;
                if (_deviceMenu.Visible) {
                    // The is-int test skips the Back entry, whose tag is a ShortcutLandingMenu.
                    _deviceMenu.SelectItem<LandingListItem>(t => t.Tag is int && (int) t.Tag == target.EndState.TargetDeviceRN);
                }
                _landingMenu.Visible = !_deviceMenu.Visible;
                if (_landingMenu.Visible) {
                    _landingMenu.SelectItem<LandingListItem>(t => t.Tag is EndStateType && (EndStateType) t.Tag == target.EndState.Target);
                }
            }
            else {
                // Without a saved end state, the visible menu stays as it is and its default entry
                // is selected: None in the landing menu, Back in the device menu.
                switch (ActiveMenu) {
                    case ShortcutLandingMenu.Landing:
                        _landingMenu.SelectItem<LandingListItem>(t => t.Tag is EndStateType && (EndStateType) t.Tag == EndStateType.None);
                        break;
                    case ShortcutLandingMenu.Device:
                        _deviceMenu.SelectItem<LandingListItem>(
                            t => t.Tag is ShortcutLandingMenu && (ShortcutLandingMenu) t.Tag == ShortcutLandingMenu.Landing);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        #endregion Binding Data
    }

    /// <summary>
    /// Target is Device exactly when TargetDevice holds a registration number; for any other target
    /// TargetDevice is null.
    /// </summary>
    public class LandingEventArgs : EventArgs {
        public EndStateType Target { get; set; }
        public int? TargetDevice { get; set; }
    }
}
