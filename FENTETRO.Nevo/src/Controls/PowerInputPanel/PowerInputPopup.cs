/*
 * Popup listing each device that has power or discrete input functions, one row per device with
 * icon, name, a power panel and an input panel. Setting Devices rebuilds the whole content through
 * CreateBody, which sizes the list to a fixed number of visible rows and then frames it with the
 * themed border, caption, icon and close button. Button-down events from either panel play a click
 * and queue an IR send action for the button's function on its source device; each button-up stops
 * IR through the shared action manager.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using FENTETRO.Nevo.Actions;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls.PowerInputPanel.Buttons;
using FENTETRO.Nevo.Helpers;
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.Actions;
using FENTETRO.NevoCommon.Interfaces;
using com.fentetro.nevo.render;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Controls.PowerInputPanel
{
    public class PowerInputPopup : Popup
    {
        public const int BorderOffset = 10;
        private  const int DeviceIconWidth = 32;
        private const int DeviceNameLeftOffset = 30;
        private const int DeviceNameToPowerPanelOffset = 260;
        public const int MarginBottom = 25;
        public const int MarginLeft = 17;
        public const int MarginRight = 17;
        public const int MarginTop = 65;
        public const int PowerPanelHeight = 105;
        private const int PowerPanelToInputPanelOffset = 15;

        private Shape _background;
        private ListPanel _body;
        private Drawable _border;
        private IControl _control;
        private IEnumerable<Device> _devices;
        private Image _icon;
        private readonly ThemeManager _themes;
        private readonly List<DeviceInputPanel> inputPanels = new List<DeviceInputPanel>();

        /// <summary>
        /// Starts at 700 by 640; the height is replaced once Devices is set and the body is built.
        /// </summary>
        public PowerInputPopup(ThemeManager themes, IControl control)
            : base(700, 640)
        {
            if (themes == null)
            {
                throw new ArgumentNullException("themes");
            }

            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            _themes = themes;
            _control = control;

        }

        public IEnumerable<Device> Devices
        {
            get { return _devices; }
            // Null is rejected; any other value, even the current one, clears and rebuilds the
            // popup.
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                _devices = value;
                CreateBody(value);
            }
        }

        private void CreateBody(IEnumerable<Device> devices)
        {
            Clear();
            Image divider = new Image(_themes.AppTheme[NevoTheme.Setup.line_seperator]);
            _body = new ListPanel(Width, 0, Orientation.Vertical);
            _body.Padding = 0;
            _body.AllowSorting = false;
            _body.Divider = divider;

            // Only the first 5 rows in landscape or 7 in portrait add to the list height; for
            // example, with 9 qualifying devices in portrait, rows 8 and 9 are still added but the
            // list stays 7 rows tall.
            int maxItemCount = (SystemInfo.IsLandscapeViewMode ? 5 : 7);
            int itemCount = 0;
            foreach (var device in devices)
            {
                // Devices with neither power nor discrete keys get no row and do not count toward
                // the visible limit.
                if (!HasPowerOrInputFunctions(device)) continue;

                // A failure while building or adding one row is written to the debug log and the
                // loop goes on to the next device.
                try
                {
                    var row = CreateBodyRow(_body, device);
                    row.CanHandleEvents = false;
                    itemCount++;

                    if (itemCount <= maxItemCount)
                    {
                        _body.Height += row.Height + divider.Height;
                    }

                    _body.Add(row);
                    row.CanHandleEvents = true;

                    // Each added row overwrites ItemSize, so it ends up as the size of the last
                    // row.
                    _body.ItemSize = new Size(row.Width, row.Height);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine (ex.ToString());
                }
            }

            // Border height is 65 + list height + 25; for example, a 500 px list gives 590.
            int borderHeight = MarginTop + _body.Height + MarginBottom;
            _border = _themes.AppTheme.CreatePopupBackground(Width, borderHeight, true);
            int borderWidth = _border.Width - (MarginLeft + MarginRight);

            Height = _border.Height;
           

            // The background spans the border's width minus both 17 px margins, from the top
            // margin down to BorderOffset above the bottom.
            _background = new Shape(borderWidth, Height - MarginTop - BorderOffset, ShapeType.Rectangle,
                                    _themes.AppTheme.PopupBgColor);
            Add(MarginLeft, MarginTop, _background);
            Add(0, 0, _border);


            Label caption = new Label(new Text(_themes.AppTheme.GetFontFor(NevoTheme.Elements.PopupText), NevoResourceManager.GetString("PowerPopup_Caption")), borderWidth, 40);
            // Caption, icon and close button are each centred vertically in the 65 px top band;
            // for example, a 32 px icon sits at (65 - 32) / 2 = 16 after integer division.
            Add(CenterX - caption.CenterX, (MarginTop - caption.Height)/2, caption);


            _icon = new Image(_themes.AppTheme[NevoTheme.ImageResource.power_input_icon]);
            Add(20, (MarginTop - _icon.Height)/2, _icon);

            Button closeButton = _themes.AppTheme.CreateDialogCloseButton();
            closeButton.Clicked += OnCloseButtonClicked;
            Add(Width - closeButton.Width - 20, (MarginTop - closeButton.Height)/2, closeButton);
            Add(0, MarginTop, _body);
            // The final height is BorderOffset taller than the border: with a 500 px list, 600
            // against 590.
            Height = MarginTop + _body.Height + MarginBottom + BorderOffset;
        }

        private DropDownButtonContainer CreateBodyRow(ListPanel body, Device device)
        {
            GLFont fontNormal = _themes.AppTheme.GetFontFor(this);

            var deviceIcon = _themes.AppTheme.GetDeviceIcon(device.DeviceType);
            // Icons are forced to 32 by 32 whatever size the theme supplies.
            deviceIcon.Width = DeviceIconWidth;
            deviceIcon.Height = DeviceIconWidth;

            // The name gets 260 - 30 - 32 = 198 px, the space between the left offset and the
            // power panel.
            var deviceLabel = new Text(fontNormal, device.Label, DeviceNameToPowerPanelOffset - DeviceNameLeftOffset - DeviceIconWidth);
            var powerPanel = new DevicePowerPanel(device, _themes);

            powerPanel.ButtonDown += OnDevicePowerPanelButtonDown;
            powerPanel.ButtonUp += OnDevicePowerPanelButtonUp;

            var inputPanel = new DeviceInputPanel(_themes, device, _control);

            inputPanel.ButtonDown += OnDeviceInputPanelButtonDown;
            inputPanel.ButtonUp += OnDeviceInputPanelButtonUp;

            inputPanels.Add(inputPanel);


            var container = new DropDownButtonContainer(body.Width, PowerPanelHeight);

            var containerCenterY = container.CenterY;

            // Every part is centred vertically in the row; the power panel starts at x 277 and the
            // input panel 15 px past its right edge.
            container.Add(DeviceNameLeftOffset, containerCenterY - deviceIcon.CenterY, deviceIcon);
            container.Add(deviceIcon.Right + 5, containerCenterY - deviceLabel.CenterY, deviceLabel);
            container.Add(277, containerCenterY - powerPanel.CenterY, powerPanel);
            container.Add(powerPanel.Right + PowerPanelToInputPanelOffset, containerCenterY - inputPanel.CenterY, inputPanel);

            // Each drop-down button in the row reports its list placement to OnSetListCoordinate.
            InitSetCoordinateHandler(container.DropDownButtons);

            return container;
        }

        private bool HasPowerOrInputFunctions(Device device)
        {
            // True when the device has a code set and a valid power-on, power-off or toggle key
            // for the current blaster variant; discrete keys are checked only when all three are
            // missing, and at least one is then needed. A null device or an empty code set gives
            // false.
            bool hasOption = false;
            if (device != null && !string.IsNullOrEmpty(device.CodeSet))
            {
                int? on = MasterControl.Instance.ValidKey(device.CodeSet, KeyType.PowerOn, NevoSmart.Instance.BlasterVariant);
                int? off = MasterControl.Instance.ValidKey(device.CodeSet, KeyType.PowerOff, NevoSmart.Instance.BlasterVariant);
                int? toggle = MasterControl.Instance.ValidKey(device.CodeSet, KeyType.PowerToggle, NevoSmart.Instance.BlasterVariant);
                if (!on.HasValue && !off.HasValue && !toggle.HasValue)
                {
                    int[] inputs = MasterControl.Instance.ValidKeys(device.CodeSet, KeyType.Discrete, NevoSmart.Instance.BlasterVariant);
                    if (inputs != null && inputs.Length > 0)
                    {
                        hasOption = true;
                    }
                }
                else
                {
                    hasOption = true;
                }
            }
            return hasOption;
        }

        private void InitSetCoordinateHandler(List<DropDownButton> buttons)
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                buttons[i].SetListCoordinate += OnSetListCoordinate;
            }
        }

        private void OnCloseButtonClicked(Button sender)
        {
            Close(PopupResult.Close);
        }

        private void OnDeviceInputPanelButtonDown(DeviceInputButton sender)
        {
            AudioHelper.AudioClick();
            // Nothing is sent when the button has no function id, though the click still plays.
            if (sender.FunctionId.HasValue)
            {
                var action = NevoAction.CreateSendIRAction(sender.SourceDevice, (int)sender.FunctionId, false);

                NevoActionManager.Singleton.AddAction(action);
            }
        }

        private void OnDeviceInputPanelButtonUp(DeviceInputButton sender)
        {
            // IR is stopped on every release, whether or not the press queued an action.
            NevoActionManager.Singleton.StopIR();
        }

        private void OnDevicePowerPanelButtonDown(DevicePowerButton sender)
        {
            AudioHelper.AudioClick();
            if (sender.FunctionId.HasValue)
            {
                var action = NevoAction.CreateSendIRAction(sender.SourceDevice, (int)sender.FunctionId, false);

                NevoActionManager.Singleton.AddAction(action);
            }
        }

        private void OnDevicePowerPanelButtonUp(DevicePowerButton sender)
        {
            NevoActionManager.Singleton.StopIR();
        }

        private void OnSetListCoordinate(ref bool wasCorrection, ref int x, ref int y, DropDownButtonContainer container, Drawable list)
        {
        }
    }
}
