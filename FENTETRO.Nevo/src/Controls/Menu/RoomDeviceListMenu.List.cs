using System.Collections.Generic;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Config;

namespace FENTETRO.Nevo.Controls.Menu
{
	public partial class RoomDeviceListMenu
	{
		/// <summary>
		/// Replaces the rows of the drop-down with one row per device (icon and label, tagged with
		/// the device). The first call also creates the edit/delete context menu shown when a row
		/// is dragged.
		/// </summary>
		public void SetDevices(Device[] devices)
		{
			if (_contextMenu == null)
			{
				_contextMenu = new ItemEditMenu(_theme);
				_contextMenu.OnContextMenuEvent += OnContextMenuEvent;
				_popup.SetContextMenu(_contextMenu);
				_popup.MouseMoved += (x, y) =>
				{
					if (_contextMenu.Visible)
						_contextMenu.HandleMove(x, y);
				};
				_list.IndexDragged += RoomDeviceList_IndexDragged;
				_list.IndexDropped += RoomDeviceList_IndexDropped;
			}

			_devices = devices;
			List<Drawable> items = new List<Drawable>();
			if (devices != null)
			{
				foreach (Device device in devices)
				{
					Image icon = device.IsUCEDevice ? _theme.GetUCEActivitySmallIcon(device) : _theme.GetDeviceIcon(device.DeviceType);
					icon.Width = _theme.GetWidth(NevoTheme.Elements.Icons);
					icon.Height = _theme.GetHeight(NevoTheme.Elements.Icons);
					Button item = new Button(null, null, icon, new Text(_theme.GetFontFor(NevoTheme.Elements.MenuBar), device.Label));
					item.Padding = 10;
					item.Margin = 2;
					item.HorizontalAlignment = Alignment.Near;
					item.Tag = device;
					items.Add(item);
				}
			}
			SetList(items);
		}
	}
}
