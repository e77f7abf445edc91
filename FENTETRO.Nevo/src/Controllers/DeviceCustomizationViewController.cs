/*
 * Carries a device customization view's name, list title, selected device and remote styling over
 * to a replacement view, and exposes the current view's visibility.
 */
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Abstract;
using FENTETRO.Nevo.Views.Interfaces;

namespace FENTETRO.Nevo.Controllers
{
	public class DeviceCustomizationViewController : ControlBase<IDeviceCustomizationView>
	{
		public bool Visible
		{
			get
			{
				return base.CurrentView.Visible;
			}
			set
			{
				base.CurrentView.Visible = value;
			}
		}

		protected override void SwitchView(IDeviceCustomizationView oldView, IDeviceCustomizationView newView)
		{
			if (oldView != null)
			{
				newView.DeviceName = oldView.DeviceName;
				newView.DeviceTypeListTitle = oldView.DeviceTypeListTitle;
				// Device state moves only when the old view has a device type selected. Otherwise
				// only the name and list title are copied.
				if (oldView.DeviceTypeSelector.SelectedIndex > -1)
				{
					oldView.CustomizationRemoteView.Close();
					if (oldView.CurrentDevice != null)
					{
						newView.SetDeviceTypeIcons(oldView.CurrentDevice);
						// The old remote view's shape, theme and button theme IDs are written back
						// to the device while SuppressEvents is set. The flag is cleared once all
						// three are stored, and then the device is passed to the new view.
						oldView.CurrentDevice.SuppressEvents = true;
						oldView.CurrentDevice.RemoteShapeID = oldView.CustomizationRemoteView.CurrentRemoteShapeId;
						oldView.CurrentDevice.RemoteThemeID = oldView.CustomizationRemoteView.CurrentRemoteThemeId;
						oldView.CurrentDevice.ButtonThemeID = oldView.CustomizationRemoteView.CurrentRemoteButtonThemeId;
						oldView.CurrentDevice.SuppressEvents = false;
					}
					newView.SetCurrentDevice(oldView.CurrentDevice);
				}
			}
			base.SwitchView(oldView, newView);
		}
	}
}
