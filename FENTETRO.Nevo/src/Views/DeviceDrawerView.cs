/*
 * Builds a horizontal side drawer that shows the selected device of a room: a background, a device
 * icon, a two-line brand or name label, a mini remote and an IR animation stacked below it.
 * Assigning Room hooks the room's DeviceChanged event, and selection or update events push the
 * device into the icon, label and mini remote. Visibility follows whether a device with a code set
 * is present. The drawer also listens to the action manager's status event to run the IR
 * animation. Deactivated detaches both event handlers.
 */
#region

using System;
using System.Drawing;
using FENTETRO.Nevo.Actions;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Enums;
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.Actions;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.NevoCommon.Interfaces;
using com.fentetro.nevo.render;
using ConfigurationChangeType = FENTETRO.Nevo.Config.Configuration.ChangeType;

#endregion

namespace FENTETRO.Nevo.Views
{
    public class DeviceDrawerView : Drawer
    {
        private const int DrawWidth = 157;
        private const int RemoteListOffset = 20;
        protected Color _clear = Color.Transparent;
        protected Color _tint = Color.FromArgb(128, 0, 0, 128);
        private bool _contextMenuSelected;
        private int _handleWidth = 130;
        protected Drawable _bg;
        protected DialogBox _deleteDeviceDialog;
        protected Label _deviceLabel;
        protected GLFont _font;
        protected Image _icon;
        protected Animation _ir;
        protected MiniRemote _remote;
        protected Room _room;
        protected ThemeManager _themes;
        public NevoSmartDelegates.RemoteKeyEditDelegate OnKeyEdit;
        protected string[] shapes = Enum.GetNames(typeof (RemoteShapeType));

        /// <summary>
        /// A null themes argument throws before any field is set. The base drawer is 157 by 456,
        /// with a 157 by 58 transparent handle shape.
        /// </summary>
        public DeviceDrawerView(ThemeManager themes, IControl control)
            : base(DrawWidth, 456,
                new Shape(DrawWidth, 58, ShapeType.Round_Grad_Sides, Color.Transparent), Orientation.Horizontal)
        {
            if (themes == null)
                throw new ArgumentNullException("themes");

            // Opening is switched off here, so the drawer cannot be opened until _enableOpen is
            // set again.
            _enableOpen = false;

            _font = themes.AppTheme.GetFontFor(NevoTheme.Elements.DeviceDrawer);
            _themes = themes;
            _deleteDeviceDialog = new DeleteItemDialog(_themes.AppTheme, NevoResourceManager.GetString("ConfirmDeleteDeviceTitle"), NevoResourceManager.GetString("ConfirmDeleteDeviceMessage"));

            _bg = new Image(themes.AppTheme[NevoTheme.ImageResource.mini_drawer_bg]);
            _ir = themes.AppTheme.CreateMiniIRAnimation();

            _icon = new Image(_themes.AppTheme[NevoTheme.DeviceIcons.tv_icon]);
            _icon.Visible = false;
            _icon.Width = 42;
            _icon.Height = 42;


            Add(-15, 0, _bg);
            _remote = new MiniRemote(_themes);
            _remote.EditKeys += Handle_KeyEdit;

            // The icon is centred within the 130 pixel handle width: (130 - 42) / 2 = 44.
            Add((_handleWidth - _icon.Width)/2, 24, _icon);
            var f = _themes.AppTheme.GetFont(12);
            f.Spacing = 2;
            // The label is 120 wide and two font lines high less 2, so its x of (130 - 120) / 2 is
            // 5 and it sits directly under the icon.
            _deviceLabel = new Label(string.Empty, f, _handleWidth - 10, f.FontHeight*2 - 2, Alignment.Center);
            _deviceLabel.SetMaxLines(2);
            Add((_handleWidth - _deviceLabel.Width)/2, _icon.Bottom, _deviceLabel);

            Add(16, _deviceLabel.Bottom, _remote);
            // The animation's bottom edge is placed 33 pixels below the top of the mini remote.
            Add(16, _remote.Y + 33 - _ir.Height, _ir);

			// This subscribes to the singleton, so the drawer stays referenced until Deactivated
			// removes the handler.
			NevoActionManager.Singleton.NevoActionStatusEvent += Singleton_NevoActionStatusEvent;

            // The drawer starts with the base class's _rectOff bounds.
            Bounds = _rectOff;
        }

        private static int VisibleDevices
        {
            // Returns 6 in landscape view mode and 4 otherwise.
            get
            {
                // High Density Adjustment
                if (SystemInfo.IsLandscapeViewMode)
                    return 6;
                else
                    return 4;
            }
        }

        public int HandleWidth
        {
            get { return _handleWidth; }
        }

        public MiniRemote MiniRemote
        {
            get { return _remote; }
        }

        public Room Room
        {
            set
            {
                // The handler is detached from the old room first, so a room that is replaced no
                // longer drives this drawer.
                if (_room != null)
                    _room.DeviceChanged -= _room_DeviceChanged;

                _room = value;

                // Icon, remote device and label are cleared before the new room is checked.
                // Because the remote device is null at this point, the hardware check in Visible
                // does not apply here.
                _icon.Visible = false;
                _remote.Device = null;
                _deviceLabel.Value = string.Empty;

                if (_room != null)
                {
                    _room.DeviceChanged += _room_DeviceChanged;
                    if (_room.Devices == null || _room.Devices.Length == 0)
                        Visible = false;
                }
                else
                {
                    SetDevices(null);
                    Visible = false;
                }
            }
            get { return _room; }
        }

        public override bool Visible
        {
            get { return base.Visible; }
            set
            {
                // If the current device's code set begins with 'H', the drawer is hidden whatever
                // value is requested.
                if (_remote.Device != null && !string.IsNullOrEmpty(_remote.Device.CodeSet) && _remote.Device.CodeSet[0] == 'H')
                    base.Visible = false;  // on hardware don't show
                else
                    base.Visible = value;
            }

        }

        public int VisibleWidth
        {
            // When closed, only Width minus the slide distance is on screen.
            get { return _isOpen ? Width : Width - _slideDistance; }
        }

        private void Handle_KeyEdit(object sender, int pageIndex)
        {
            if (OnKeyEdit != null)
                OnKeyEdit(sender, pageIndex);
        }

        private void OnRemotesListIndexDropped(int i)
        {
            if (_contextMenuSelected)
                _contextMenuSelected = false;
        }

        private void Singleton_NevoActionStatusEvent(NevoActionStatus status, NevoAction action)
        {
            // Status events are ignored while the drawer is hidden.
            if (Visible)
            {
                Debug.DebugWriteLine("DevicedrawView - NevoAction status : " + status);

                // Success returns without touching the animation. InProgress starts it, and any
                // other status stops it.
                if (status == NevoActionStatus.Success)
                    return;

                if (NevoActionStatus.InProgress == status)
                {
                     _ir.Start(5, 30);
                }
                else
                    _ir.Stop();
            }
        }

        private void UpdateControlUI()
        {
        }

        private bool UpdateDeviceMiniRemote(Device device, MiniRemoteItem updatedMiniRemote)
        {
            return true;
        }

        private void _room_DeviceChanged(ConfigurationChangeType change, Device device)
        {
            switch (change)
            {
                case ConfigurationChangeType.Added:
                    // An Added event can only hide the drawer, and only when the room has no
                    // devices. It never shows it.
                    if (_room == null || _room.Devices == null || _room.Devices.Length == 0) Visible = false;
                    break;
                case ConfigurationChangeType.Selection:   // the room's device selected (Room.DefaultDevice)
                case ConfigurationChangeType.Updated:
                    Debug.DebugWriteLine("DeviceDrawer._room_DeviceChanged...");
                    // The device is applied before Visible is set, so the hardware code set check
                    // in the Visible setter sees the new device.
                    if (device != null)
                        SetSelectedMiniRemoteItem(device);

                    // A null device or one with an empty code set hides the drawer.
                    if (device != null && !string.IsNullOrEmpty(device.CodeSet))
                        Visible = true;
                    else
                        Visible = false;
                    break;
            }
        }

        public override void Deactivated()
        {
			// Both subscriptions are removed here. Without this, the singleton and the room would
			// keep calling into this drawer.
			NevoActionManager.Singleton.NevoActionStatusEvent -= Singleton_NevoActionStatusEvent;

            if (_room != null)
                _room.DeviceChanged -= _room_DeviceChanged;
        }

        public int GetSelectedPage()
        {
            return _remote.GetSelectedPage();
        }

        public void SetDevices(Device[] devices)
        {
        }

        public void SetSelectedMiniRemoteItem(Device device)
        {
            // A null device clears the remote and the label but leaves the icon's current
            // visibility unchanged.
            _remote.Device = device;
            _deviceLabel.Value = string.Empty;

            if (device != null)
            {
                // UCE devices take their icon from the activity icon set, and other devices take
                // it from their device type.
                if (device.IsUCEDevice)
                    // Retrieve icon for UCE records.
                    _icon.Texture = _themes.AppTheme.GetUCEActivitySmallIcon(device).Texture;
                else
                    _icon.Texture = _themes.AppTheme.GetDeviceIcon(device.DeviceType).Texture;
                _icon.Visible = true;

                // The label shows Brand, or Name when Brand is null or empty.
                var n = device.Brand;
                if (string.IsNullOrEmpty(device.Brand))
                    n = device.Name;

                _deviceLabel.Value = n;
            }
        }

        public void ShowIRAnimation()
        {
            // Starts the mini IR animation with arguments (5, 2), unlike the (5, 30) used for
            // in-progress actions.
            _ir.Start(5, 2);
            // show the remote device is being updated
        }

        public void UpdateSelectedDevice(Device device)
        {
            // This reuses the room Updated path, so the device is selected and visibility is
            // recomputed from its code set.
            _room_DeviceChanged(ConfigurationChangeType.Updated, device);
        }
    }
}
