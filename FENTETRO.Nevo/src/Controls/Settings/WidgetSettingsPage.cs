/*
 * Settings page with two rows: a switch for the status bar, and a drop-down for choosing which
 * device the home-screen widget shows. Both start from AppSettings. ResetDeviceSelector rebinds
 * the rooms, in Order, on creation and on every Show, and restores the saved device; a saved
 * device that no longer exists is reset to -1. PushToConfig writes both values straight away, and
 * SaveData writes them only when something changed, then commits. -1 stands for no device
 * throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Abstract;
using FENTETRO.Nevo.ObjectStore;
using System.Text;

using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;


using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.Settings
{
	public class WidgetSettingsPage: SettingsPageBase
	{
		private Panel _statusBarInputRow;
		private Panel _activeDeviceInputRow;
		private DeviceSelector _deviceSelector;
		
		public WidgetSettingsPage (Drawable parent, FENTETRO.Nevo.Config.Configuration config, ThemeManager themes, string title):
			base(parent, config, themes, title, SettingsPageBase.SettingsPageIndex.Widgets)
		{
		}
		
		protected override int LabelHorizontalSpace
		{
			get{return 50;}
		}
		
		protected override int RowsVerticalMargin 
		{
			get{return 10;}
		}
		
		/// <summary>
		/// Returns -1 when nothing is selected; this is the value stored in HomeScreenWidget for no
		/// device.
		/// </summary>
		private int DeviceRegistrationNumber
		{
			get
			{
				if (_deviceSelector.SelectedDevice != null)
				{
					return _deviceSelector.SelectedDevice.RegistrationNumber;
				}
				return -1;
			}
		}
		
		private IEnumerable<Room> Rooms
		{
            // Deferred query, so each use re-reads AllRooms and re-sorts by Order.
            get { return _config.AllRooms.OrderBy(f => f.Order); }
        }
		
        private GroupedDropDownButton DeviceSelector
        {
            // The row's second child cast to GroupedDropDownButton; gives null if that child is of
            // another type.
            get {return _activeDeviceInputRow[1] as GroupedDropDownButton; }
        }
        
        private Switch StatusBarCheckBox
        {
            // The switch is the second child of the row that CreateBodyCheckBoxRow builds.
            get {return _statusBarInputRow[1] as Switch;}
        }

        void ResetDeviceSelector()
        {
            IEnumerable<Room> devices = Rooms;

            // With no rooms the selector is not rebound and keeps its earlier contents and
            // selection.
            if (devices != null && devices.Count() != 0)
            {
                _deviceSelector.Bind(devices);

                if (_deviceSelector.Count > 0)
                {
                    FENTETRO.Nevo.Config.Device widgetActiveDevice = null;
                    if (AppSettings.Instance.HomeScreenWidget != -1)
                    {
                        widgetActiveDevice = _config.FindDevice(AppSettings.Instance.HomeScreenWidget);
                    }
                    // The widget persistent device has been deleted. Reset it to -1.

                    if (widgetActiveDevice == null)
                    {
                        AppSettings.Instance.HomeScreenWidget = -1;
                    }
                    else
                    {
                        Debug.DebugWriteLine(
                            "Widget active device room is: " +
                            Rooms.Single(f => f.Devices.Contains(widgetActiveDevice)).Label);
                        Debug.DebugWriteLine("Widget active device is: " + widgetActiveDevice.Label);
                    }
                    // Null clears the selection, which makes DeviceRegistrationNumber return -1.
                    _deviceSelector.SelectedDevice = widgetActiveDevice;
                }
            }
        }

        protected override void CreateBody()
        {
            // The switch starts from the stored StatusBarOn value.
            _statusBarInputRow = CreateBodyCheckBoxRow(NevoResourceManager.GetString("txt_WidgetStatusbar"), 
                                                       AppSettings.Instance.StatusBarOn);
        	
            _activeDeviceInputRow = new Panel(Width, 45);
            Text lblActiveDevice = CreateCaptionText(NevoResourceManager.GetString("txt_HomeScreenWidget"));
            _activeDeviceInputRow.Add(LabelHorizontalSpace, 
                                      _activeDeviceInputRow.CenterY - lblActiveDevice.CenterY, 
                                      lblActiveDevice);
            
            _deviceSelector = new DeviceSelector(_themes, 220, Alignment.Left);
            _deviceSelector.MaximumItemWidth = 300;
            
            // Bound before the selector is added to the row, so it already holds its items when
            // placed.
            ResetDeviceSelector();
            
            // The selector is placed in the row's right half, offset from the centre by the shared
            // horizontal margin.
            _activeDeviceInputRow.Add(_activeDeviceInputRow.CenterX + SettingsPageBase.HORISONRAL_MARGIN, 
                                      _activeDeviceInputRow.CenterY - _deviceSelector.CenterY,
                                      _deviceSelector);

            int totalHeight = _statusBarInputRow.Height + _activeDeviceInputRow.Height + RowsVerticalMargin;
            // Centres both rows and the gap as one block: with a 45-pixel switch row, totalHeight
            // = 45 + 45 + 10 = 100, so on a page with CenterY 200 the rows start at 150 and 205.
            Add(0, CenterY - totalHeight / 2, _statusBarInputRow);
            Add(0, _statusBarInputRow.Bottom + RowsVerticalMargin, _activeDeviceInputRow);
        }
        
        protected override void PushToConfig()
        {
        	AppSettings.Instance.StatusBarOn = StatusBarCheckBox.IsOn;
            // Written whether or not it changed; -1 clears the widget device.
            AppSettings.Instance.HomeScreenWidget = DeviceRegistrationNumber;
            if (DeviceRegistrationNumber != -1)
            {
                Debug.WriteLine("Selected widget active device room: " +
                    Rooms.Single(f => f.Devices.Contains(_deviceSelector.SelectedDevice)).Label);
                Debug.WriteLine("Selected widget active device is: " + _deviceSelector.SelectedDevice.Label);
            }
            else
            {
                Debug.WriteLine("Selected widget active device is currect device list selected item.");
            }        
        }
        
        protected override void SaveData()
        {
            try
            {
                // ORed with the flag's earlier value, so a change marked before is never lost by
                // this comparison.
                _isDirty = _isDirty
                           || AppSettings.Instance.StatusBarOn != StatusBarCheckBox.IsOn
                           || AppSettings.Instance.HomeScreenWidget != DeviceRegistrationNumber;
                if (_isDirty)
                {
                    AppSettings.Instance.StatusBarOn = StatusBarCheckBox.IsOn;
                    AppSettings.Instance.HomeScreenWidget = DeviceRegistrationNumber;
                }

                // Committed even when nothing here changed.
                CommitChanges();
            }
            catch (Exception exp)
            {
                // Any failure is only logged with its stack trace, and the caller sees no
                // exception.
                Debug.WriteLine(exp.StackTrace);
            }
        }

        public override void RestoreFromPage(SettingsPageBase page)
        {
            if (!(page is WidgetSettingsPage))
            {
                // Only another page of this type can be copied from.
                throw new NotSupportedException("page");
            }

            var widPage = page as WidgetSettingsPage;
            if (widPage != null)
            {
            	StatusBarCheckBox.IsOn = widPage.StatusBarCheckBox.IsOn;
                // Copies the index rather than the device, so it selects the same device only when
                // both selectors are bound to the same room list.
                DeviceSelector.SelectedIndex = widPage.DeviceSelector.SelectedIndex;
            }
        }

        public override void Show()
        {
            base.Show();
            // Rebinding on every Show picks up rooms and devices that changed while the page was
            // hidden.
            ResetDeviceSelector();
        }
	}
}
