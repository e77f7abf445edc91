using System.Collections.Generic;
using System.Linq;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Config;

namespace FENTETRO.Nevo.Controls.Menu
{
	public partial class RoomListMenu
	{
		/// <summary>
		/// Fills the drop-down with one row per room (icon and label, tagged with the room), in
		/// Order, followed by the additional items (add room). The first call also creates the
		/// edit/delete context menu shown when a row is dragged.
		/// </summary>
		protected void InitRoomList(IEnumerable<Room> rooms, NevoTheme theme)
		{
			if (_contextMenu == null)
			{
				_contextMenu = new ItemEditMenu(theme);
				_contextMenu.OnContextMenuEvent += OnContextMenuEvent;
				_popup.SetContextMenu(_contextMenu);
				_popup.MouseMoved += (x, y) =>
				{
					if (_contextMenu.Visible)
						_contextMenu.HandleMove(x, y);
				};
				_list.IndexDragged += RoomList_IndexDragged;
				_list.IndexDropped += RoomList_IndexDropped;
			}
			AllowSorting = _allowSorting;

			_menuItems = new Dictionary<Drawable, Room>();
			List<Drawable> items = new List<Drawable>();
			foreach (Room room in rooms.OrderBy(r => r.Order))
			{
				// The UCE activities room is left out where the menu is told to.
				if (!_includeUCERoom && room.Name == UCEConstants.UCERoomName)
					continue;

				Image icon = new Image(theme.GetRoomIcon(room.Icon));
				icon.Width = theme.GetWidth(NevoTheme.Elements.Icons);
				icon.Height = theme.GetHeight(NevoTheme.Elements.Icons);
				Button item = new Button(null, null, icon, new Text(theme.GetFontFor(NevoTheme.Elements.MenuBar), room.Label));
				item.Padding = 10;
				item.Margin = 2;
				item.HorizontalAlignment = Alignment.Near;
				item.Tag = room;
				_menuItems.Add(item, room);
				items.Add(item);
			}

			List<Panel> additionalItems = CreateAdditionItems(items);
			items.AddRange(additionalItems.Cast<Drawable>());
			SetList(items);
			// The additional items take their own taps (their buttons' Clicked), so they are not
			// list rows: no selection, no drop target.
			additionalItems.ForEach(item => item.CanHandleEvents = true);
		}
	}
}
