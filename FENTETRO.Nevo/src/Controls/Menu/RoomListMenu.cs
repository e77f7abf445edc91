/*
 * A drop-down list of rooms in which each list drawable is mapped to a Room through _menuItems. A
 * long press (drag) on an editable room opens an edit/delete context menu beside it. Dropping a
 * dragged row renumbers every room's Order to match its list position, and the previous orders are
 * saved in _reorderedIndexes so that RollBackRoomListSort can restore them when a context-menu
 * action is chosen. Edit and delete are passed to callers through the OnRoomEdit and OnRoomDelete
 * delegates, and delete runs only after a confirmation popup. An optional "add room" entry calls
 * OnRoomEdit with a null room.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Config;
using System.Drawing;
using FENTETRO.Nevo.Controls.Menu;
using FENTETRO.Nevo.Interfaces;
using FENTETRO.NevoCommon;
using Diagnostic = FENTETRO.NevoCommon.Diagnostic;
using System.Threading.Tasks;

namespace FENTETRO.Nevo.Controls.Menu
{
	public partial class RoomListMenu : DropDownButton, IDisableOnMacro
	{
		public delegate void RoomDelegate(Room target, RoomListMenu sender);

		public const string ADD_NEW_ROOM = "MenuAddRoom";

		private DeleteItemDialog _confirmDeleteDialog;

        private ItemEditMenu _contextMenu=null;

        protected bool _allowContextMenu = true;

        protected bool _allowSorting = true;

        protected bool _includeUCERoom = true;

		private bool _showAddRoomItem;

		/// <summary>
		/// Maps each list drawable to its room. Drawables without an entry, such as the add-room
		/// panel, are not rooms.
		/// </summary>
		protected Dictionary<Drawable, Room> _menuItems;

		/// <summary>
		/// Snapshot of each room's Order taken before the last renumbering. It is null when there
		/// is nothing to roll back.
		/// </summary>
		protected Dictionary<Room, int> _reorderedIndexes;

		public RoomDelegate OnRoomDelete = null;

		public RoomDelegate OnRoomEdit = null;

		public event EventHandler OnRoomListSorted;

		public RoomListMenu(Room[] rooms, NevoTheme theme, bool showAddRoomItem)
			: base(theme)
		{
			_theme = theme;
			_showAddRoomItem = showAddRoomItem;
			InitRoomList(rooms, theme);
			// Rooms that have never been ordered all carry 0, so they get numbered by list
			// position. For example, three rooms with order 0, 0, 0 become 0, 1, 2 and the sorted
			// event fires.
			if ( rooms.All(room => room.Order == 0))
			{
				SortRoomList();
			}
			_confirmDeleteDialog = new DeleteItemDialog(theme, NevoResourceManager.GetString("ConfirmDeleteRoomTitle"), NevoResourceManager.GetString("ConfirmDeleteRoomMessage"));
		}

		public Room SelectedRoom
		{
			get
			{
                Room res = null;

                // Returns null when nothing valid is selected or when the selected drawable is not
                // a room, such as the add-room entry.
                if (SelectedIndex >= 0 && SelectedIndex < this._list.Count)
				{
					if (this._menuItems.ContainsKey(this._list[this.SelectedIndex]))
					{
						res = this._menuItems[this._list[this.SelectedIndex]];
					}
				}

				return res;
			}
			set
			{
				SelectedIndex = IndexOf(value);
			}
		}

		public void Disable(bool disable)
		{
            // Toggles the list element whose index equals the number of room entries, which is the
            // first element after the rooms.
            this._list[this._menuItems.Count].Enabled = !disable;
		}

		public int IndexOf(Room room)
		{
			int res = -1;
			// Scans the dictionary in enumeration order and returns the first matching position.
			// It returns -1 when the room is absent.
			for (int i = 0; i < this._menuItems.Count; i++)
			{
				if (this._menuItems.ElementAt(i).Value == room)
				{
					res = i;
					break;
				}
			}

			return res;
		}

		private void AddRoomClicked(Button sender)
		{
			base.ShowDropDown(false);
			if (this.OnRoomEdit != null)
			{
				// A null room tells the edit handler to create a new room, and the flag makes the
				// IR wizard show once editing ends.
				NevoSmart.Instance.ActiveView.ShowIRWizardAfterEdit = true;
				this.OnRoomEdit(null, this);
				NevoSmart.Instance.RequestRedraw();
			}
		}

		private void FireDeleteEvent()
		{
			Room room = SelectedRoom;
			if (this.OnRoomDelete != null && room != null)
			{
				this.OnRoomDelete(room, this);
			}
		}

		private void FireEditEvent()
		{
			Room room = SelectedRoom;
			if (this.OnRoomEdit != null && room != null)
			{
				NevoSmart.Instance.ActiveView.ShowIRWizardAfterEdit = false;
				this.OnRoomEdit(SelectedRoom, this);
			}
		}

		private void FireListSorted()
		{
			if (OnRoomListSorted != null)
			{
                Diagnostic.Debug.DebugWriteLine("RoomListMenu.FireListSorted");
				OnRoomListSorted(this, EventArgs.Empty);
			}
		}

		private void OnContextMenuEvent(ContextEvent eventType)
		{
			// Restores the room orders saved before the drag that opened this menu, so the action
			// applies to the list as it was.
			this.RollBackRoomListSort();
			base.ShowDropDown(false);
			switch (eventType)
			{
				case ContextEvent.Edit:
					// The edit handler runs on a background task, not on the caller's thread.
					Task.Factory.StartNew(() =>
						{
							this.FireEditEvent();
						});
					break;
				case ContextEvent.Delete:
					Room room = this.SelectedRoom;
					if (room != null)
					{
						string message = string.Format(NevoResourceManager.GetString("ConfirmDeleteRoomMessage"), room.Label);
						this._confirmDeleteDialog.SetInformation(NevoResourceManager.GetString("ConfirmDeleteRoomTitle"), message, true);
						Task.Factory.StartNew(() =>
							{
								NevoSmart.Instance.ShowPopup(this._confirmDeleteDialog, OnDeleteRoomDialogResult);
								NevoSmart.Instance.RequestRedraw();
							});
					}

					break;
			}
		}

        private void OnDeleteRoomDialogResult(Popup p)
        {
            if (p.DialogResult == PopupResult.Yes)
            {
                FireDeleteEvent();
            }
            else if (_menuItems.Any())
            {
                InitRoomList(_menuItems.Values.OrderBy(t => t.Order).ToList(), _theme);
            }
        }

        private void RepositionContext()
        {
            _contextMenu.Y = _list[SelectedIndex].Y;
            _contextMenu.X = Right;
        }

        private void RollBackRoomListSort()
        {
            if (_reorderedIndexes == null || _reorderedIndexes.Count == 0)
                return;

            // store the last button pressed
            try
            {
                Room selectedRoom = null;
                // After a sort, each room's Order equals its list position, so the room whose
                // Order equals SelectedIndex is the one currently selected.
                foreach (Room r in _reorderedIndexes.Keys)
                {
                    if (r.Order == SelectedIndex)
                    {
                        selectedRoom = r;
                        break;
                    }
                }

                bool changed = false;
                for (int i = 0; i < _menuItems.Count; i++)
                {
                    Drawable d = _list[i];
                    if (_menuItems.ContainsKey(d))
                    {
                        Room room = _menuItems[d];
                        if (room.Order != _reorderedIndexes[room])
                        {
                            changed = true;
                        }

                        // Every room gets its saved order back. The sorted and index events fire
                        // only if at least one value actually differed.
                        room.Order = _reorderedIndexes[room];
                    }
                }

                _reorderedIndexes = null;
                InitRoomList(_menuItems.Values.ToList(), _theme);
                SelectedIndex = _menuItems.Values.ToList().IndexOf(selectedRoom);
                if (changed)
                {
                    FireListSorted();
                    FireIndexSelected();
                }
            }
            catch (Exception)
            { }
        }

		private void SortRoomList()
		{
			// Saves the current orders so that RollBackRoomListSort can undo this renumbering.
			_reorderedIndexes = _menuItems.ToDictionary(key => key.Value, value => value.Value.Order);

			bool changed = false;
			for (int i = 0; i < this._menuItems.Count; i++)
			{
				if (_menuItems.ContainsKey(_list[i]))
				{
					if (_menuItems[_list[i]].Order != i)
					{
						changed = true;
					}
					// Each room's Order becomes its position in the list. Listeners hear about it
					// only if some value changed.
					_menuItems[_list[i]].Order = i;
				}
			}
			if (changed)
			{
				FireListSorted();
			}
		}

		protected virtual List<Panel> CreateAdditionItems(List<Drawable> items)
		{
			List<Panel> additionalItems = new List<Panel>();
			// Without the add-room option this returns an empty list.
			if (_showAddRoomItem)
			{
				Image addAddRoomIcon = new Image(this._theme[NevoTheme.ImageResource.add]);
				addAddRoomIcon.Width = this._theme.GetWidth(NevoTheme.Elements.Icons);
				addAddRoomIcon.Height = this._theme.GetHeight(NevoTheme.Elements.Icons);
				Button addRoomButton = new Button(null, null, addAddRoomIcon, new Text(_theme.GetFontFor(NevoTheme.Elements.MenuBar), NevoResourceManager.GetString(ADD_NEW_ROOM)));
				addRoomButton.Clicked += this.AddRoomClicked;
				AddRoomPanel addRoomHolder = this.GetAdditionalButtonContainer(addRoomButton, items);
				additionalItems.Add(addRoomHolder);
			}
			return additionalItems;
		}

        protected AddRoomPanel GetAdditionalButtonContainer(Button button, List<Drawable> items)
        {
            button.Padding = 10;
            button.Margin = 2;

            button.HorizontalAlignment = Alignment.Near;

            // Gives the panel the size of the first existing item so the add-room row lines up
            // with the room rows. With no items it uses the button's own size.
            Size itemsSizes = items.Any() ? new Size(items.First().Width, items.First().Height) : new Size(button.Width, button.Height);

            AddRoomPanel res = new AddRoomPanel(itemsSizes.Width, itemsSizes.Height);
            res.Add(0, 0, button);
            return res;
        }

		protected virtual void RoomList_IndexDragged(int i)
		{
			// Clears the pressed look of the selected row before the context menu appears.
			if (_list.SelectedIndex >= 0 && _list.SelectedIndex < _list.Count)
			{
				var button = _list[_list.SelectedIndex] as Button;
				if (button != null)
				{
					button.IsPressed = false;
				}
			}

			if (this._allowContextMenu)
			{
				Room room = null;
				if (i >= 0 && i < this._list.Count)
				{
					this._menuItems.TryGetValue(this._list[i], out room);
					if (room != null)
					{
						// Non-editable rooms get no context menu.
						if (!room.IsEditable)
						{
							return;
						}
					}
				}

				// Delete is disabled when only one room remains, so the last room cannot be
				// removed.
				if (this._menuItems.Count == 1)
				{
					this._contextMenu.EnableMenuButton(ContextEvent.Delete, false);
				}
				else
				{
					this._contextMenu.EnableMenuButton(ContextEvent.Delete, true);
				}

				this.RepositionContext();
				this._contextMenu.Visible = true;
			}
		}

		protected virtual void RoomList_IndexDropped(int i)
		{
			// Re-enables clipping and renumbers the rooms from their new positions, then forwards
			// a release to any open context menu.
			this._list.ClipControls = true;
			this.SortRoomList();
			if (this._contextMenu.Visible)
			{
				this._contextMenu.HandleUp(0, 0);
			}
		}

		protected override void _list_IndexPressed(int i)
		{
			base._list_IndexPressed(i);
			Button button = null;
			bool isActiveIndex = false;
			if (0 <= i && i < _list.Count)
			{
				button = _list[i] as Button;
				// The add-room row is a panel, so the pressed state goes to the button inside it.
				if (button == null && _list[i] is AddRoomPanel)
				{
					button = (_list[i] as AddRoomPanel)[0] as Button;
				}
				isActiveIndex = true;
			}
			else if (_list.SelectedIndex >= 0 && _list.SelectedIndex < _list.Count)
			{
				button = _list[_list.SelectedIndex] as Button;
			}

			if (button != null)
			{
				button.IsPressed = isActiveIndex;
			}
		}

        /// <summary>
        /// A panel that wraps a single button. It forwards the pressed state and touch events to
        /// its first child control and reports false when it has no controls.
        /// </summary>
        protected class AddRoomPanel : Panel
        {
            public AddRoomPanel(int width, int height)
                : base(width, height)
            { }

            public bool IsPressed
            {
                get { return (this._controls[0] as Button).IsPressed; }
                set { (this._controls[0] as Button).IsPressed = value; }
            }

            public override bool HandleDown(int x, int y)
            {
                return _controls!=null && _controls.Count > 0 && _controls[0].HandleDown(x, y);
            }

            public override bool HandleUp(int x, int y)
            {
                return _controls != null && _controls.Count > 0 && _controls[0].HandleUp(x, y);
            }
        }
	}
}
