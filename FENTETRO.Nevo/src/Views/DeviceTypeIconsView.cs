#region

using System;
using System.Linq;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Enums;
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.NevoCommon.Interfaces;
using com.fentetro.nevo.render;

#endregion

namespace FENTETRO.Nevo.Views
{
    /// <summary>
    ///     Standard Device Icon selection.
    /// </summary>
    public class DeviceTypeIconsView : DeviceListHorizontalView
    {
        // Indicator panel implementation added for MOHdd69610.
        private readonly SelectedItemIndicator _indicatorsPanel;

        /// <summary>
        /// Starts with the first item selected; the list keeps its given order and draws no scroll
        /// position.
        /// </summary>
        public DeviceTypeIconsView(int width, NevoTheme icons)
            : base(width, icons)
        {
            SelectedIndex = 0;
            _deviceList.AllowSorting = false;
            _deviceList.DrawScrollPosition = false;

            // Add selection indicator
            _indicatorsPanel = new SelectedItemIndicator(true, _theme, this, true);
        }

        public string DeviceType
        {
            get { return _deviceType; }
        }

        public override int SelectedIndex
        {
            get { return base.SelectedIndex; }
            // The base setter always runs; the item and device are only taken when the index is
            // below the count. A negative value reaches DeviceListIndexSelected, which ignores it.
            set
            {
                base.SelectedIndex = value;
                if (value < _deviceList.Count)
                {
                    _selectedItem = _deviceList[value] as DeviceItem;
                    DeviceListIndexSelected(value);
                }
            }
        }

        /// <summary>
        /// Only the selected item stays enabled, which marks the selection; every other item is
        /// disabled.
        /// </summary>
        private void UpdateDeviceList()
        {
            foreach (Drawable d in _deviceList)
            {
                if (d == _selectedItem)
                {
                    d.Enabled = true;
                }
                else
                {
                    d.Enabled = false;
                }
            }
        }

        protected override void AddContentSides(NevoTheme theme)
        {
        }

        public override void DeviceListIndexSelected(int i)
        {
            if (i >= 0 && i < _deviceList.Count)
                SetSelectionToDevice(((DeviceItem) _deviceList[i]).Device);
        }

        /// <summary>
        /// The indicator is drawn before the base view.
        /// </summary>
        public override bool Draw(int deltaMs)
        {
            // Indicator panel implementation added for MOHdd69610.
            if (_indicatorsPanel != null)
                Draw(deltaMs, _indicatorsPanel);
            return base.Draw(deltaMs);
        }

        /// <summary>
        ///     This method was created because it is not possible to predict the sorting order of the
        ///     devices in the device icons panel. If we sort them out, we would also need to update the
        ///     flash device database. Also, the MERLIN_Napa00142607 is some 2 years old and it is better
        ///     to write a code even if it is a quick and dirty workaround than updating UPG used in flash
        ///     design.
        /// </summary>
        /// <param name="icon"></param>
        public void SetSelectionByIcon(string icon)
        {
            // Picks the first item whose device icon matches; when nothing matches the selection
            // stays and only the enabled states are refreshed.
            foreach (var dI in _deviceList)
            {
                var dItem = dI as DeviceItem;
                if (dItem != null)
                {
                    var device = dItem.Device;
                    if (device != null && device.Icon == icon)
                    {
                        SetSelectionToDevice(device);
                        break;
                    }
                }
            }
            UpdateDeviceList();
        }

        public override void SetSelectionToDevice(Device device)
        {
            base.SetSelectionToDevice(device);
            // The base call may leave the index outside the list; then the item, indicator and
            // enabled states are left as they were.
            if (SelectedIndex >= 0 && SelectedIndex < _deviceList.Count())
            {
                _selectedItem = _deviceList[SelectedIndex] as DeviceItem;

                // Indicator panel implementation added for MOHdd69610.
                _indicatorsPanel.InitIndicatorsPanel(SelectedIndex, _deviceList.Count);
                UpdateDeviceList();
            }
        }
    }
}
