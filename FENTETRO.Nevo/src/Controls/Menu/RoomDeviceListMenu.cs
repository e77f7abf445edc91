/*
 * Shows a drop-down of a room's devices that supports selection, drag reordering and a context
 * menu for edit and delete. Assigning Room subscribes to that room's DeviceChanged event and
 * reloads the devices with SetDevices, and later add, edit or remove notifications update the list
 * and selection. Selecting an item saves it as the room's default device, both in AppSettings and
 * on the Room. After a drop, SortRoomDeviceList records each device's array position in
 * _reorderedIndexes and renumbers Order. If a context action follows, RollBackRoomDeviceListSort
 * restores the recorded Orders before the edit or the delete confirmation runs on a background
 * task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using FENTETRO.Nevo.Controls.EPG;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.ObjectStore;
using FENTETRO;
using FENTETRO.NevoCommon;
using Diagnostic = FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Nevo.Config;
using FENTETRO.Services;
using FENTETRO.Nevo.Views.Interfaces;

namespace FENTETRO.Nevo.Controls.Menu
{
	public partial class RoomDeviceListMenu : DropDownButton, IDeviceListView, IView
	{
		public event NevoSmartDelegates.DeviceActionDelegate DeviceEdit;
		public event NevoSmartDelegates.DeviceActionDelegate EditDeviceLabel;
		public event EmptyDelegate ItemsReordered;
		ItemEditMenu _contextMenu;
		DeleteItemDialog _deleteDeviceDialog;
		public const string ADD_NEW_ROOM = "MenuAddRoom";
		protected Device[] _devices;
		/// <summary>
		/// Maps each device to its array position as recorded at the last drop. Null or empty means
		/// there is nothing to roll back, and a rollback clears it.
		/// </summary>
		protected Dictionary<Device, int> _reorderedIndexes;
		protected Room _room;

		public RoomDeviceListMenu(Device[] devices, NevoTheme theme) : base(theme)
		{
			_theme = theme;
			SetDevices(devices);
			_deleteDeviceDialog = new DeleteItemDialog(_theme, NevoResourceManager.GetString("ConfirmDeleteDeviceTitle"), NevoResourceManager.GetString("ConfirmDeleteDeviceMessage"));
		}

		public Device[] Devices
		{
			get
			{
				return _devices;
			}
		}

		public Room Room
		{
			get
			{
				return _room;
			}
			set
			{
				// Detaches from the previous room first, so its later device changes no longer
				// rebuild this list. Assigning null leaves the current items untouched.
				if (_room != null)
				{
					_room.DeviceChanged -= new Room.DeviceDelegate(OnRoomDeviceChanged);
				}
				_room = value;
				if (_room != null)
				{
					_room.DeviceChanged += new Room.DeviceDelegate(OnRoomDeviceChanged);
					SetDevices(_room.Devices);
				}
			}
		}

		public Device SelectedDevice
		{
			get
			{
				Device item = null;
				// The range check guards against -1 and stale indexes; an item whose Tag is not a
				// Device also gives null.
				if (SelectedIndex >= 0 && SelectedIndex < _list.Count)
				{
					item = ((Button)(_list[SelectedIndex])).Tag as Device;
				}
				return item;
			}
		}

		public DeviceItem SelectedItem
		{
			get
			{
				return null;
			}
		}

		#region IView Members

		int IView.CenterX
		{
			get
			{
				return CenterX;
			}
		}

		int IView.CenterY
		{
			get
			{
				return CenterY;
			}
		}

		bool IView.Contains(int x, int y)
		{
			return Contains(x, y);
		}

		com.fentetro.nevo.render.Panel IView.Parent
		{
			get
			{
				return Parent;
			}
		}
		object IView.Tag
		{
			get
			{
				return Tag;
			}
			set
			{
				Tag = value;
			}
		}

		#endregion

		#region IDeviceListView Members

		public event com.fentetro.nevo.render.EmptyDelegate PowerInputButtonClicked;
		#endregion

		void FireDeleteEvent()
		{
			Device device = SelectedDevice;
			if (device != null)
			{
				_deleteDeviceDialog.SetInformation(NevoResourceManager.GetString("ConfirmDeleteDeviceTitle"), string.Format(NevoResourceManager.GetString("ConfirmDeleteDeviceMessage"), device.Label), true);
				// The user's choice is handled later in OnDeleteDeviceDialogResult.
				RootApp.ShowPopup(_deleteDeviceDialog, OnDeleteDeviceDialogResult);
			}
		}

		void FireEditEvent()
		{
			if (DeviceEdit != null)
			{
				DeviceEdit(SelectedDevice);
				// A redraw is requested only when an edit handler was attached and called.
				NevoSmart.Instance.RequestRedraw();
			}
		}

		void FireListSorted()
		{
			if (OnRoomDeviceListSorted != null)
			{
				Diagnostic.Debug.DebugWriteLine("RoomDeviceListMenu.FireListSorted");
				OnRoomDeviceListSorted(this, EventArgs.Empty);
			}
		}

		void OnContextMenuEvent(ContextEvent eventType)
		{
			// Restores any pending drag order before closing the drop-down, so SelectedDevice
			// refers to the device in its restored position.
			RollBackRoomDeviceListSort();
			ShowDropDown(false);
			switch (eventType)
			{
				case ContextEvent.Edit:
					{
						// Edit and delete run on a thread-pool task, so their handlers and the
						// popup call happen off the calling thread.
						Task.Factory.StartNew(() =>
						{
							FireEditEvent();
						});
						break;
					}
				case ContextEvent.Delete:
					{
						Task.Factory.StartNew(() =>
						{
							FireDeleteEvent();
						});
						break;
					}
			}
		}

		void OnDeleteDeviceDialogResult(Popup p)
		{
			// OK deletes the selected device; any other result rebuilds the list from _devices.
			if (p.DialogResult == PopupResult.OK)
			{
				// SelectedDevice is read when the dialog closes, not when it opened, so the
				// selection must not change while the dialog is shown.
				NevoSmart.Instance.SetupDeviceControl.DeleteRealDevice(SelectedDevice);
				NevoSmart.Instance.RequestRedraw();
			}
			else if (_devices != null)
			{
				SetDevices(_devices);
			}
		}

		void OnRoomDeviceChanged(Nevo.Config.Configuration.ChangeType change, Device device)
		{
			Diagnostic.Debug.DebugWriteLine(" --- RoomDeviceListMenu.DeviceChanged: " + ((device == null) ? "NULL" : device.Label));
			// An Edit only moves the selection to the edited device. Add or any other change
			// rebuilds the list from _room.Devices. After an Add, the new device is selected,
			// announced and scrolled into view; after other changes, the selection resets to index
			// 0.
			if (change == Nevo.Config.Configuration.ChangeType.Edit)
			{
				int deviceIndex = IndexOf(device);
				if (deviceIndex != -1)
					SelectedIndex = deviceIndex;
			}
			else
			{
				SetDevices(_room.Devices);
				if (change == Nevo.Config.Configuration.ChangeType.Add)
				{
					SelectedIndex = IndexOf(device);
					FireIndexSelected();
					_list.EnsureItemIsVisible(SelectedIndex);
				}
				else
					SelectedIndex = 0;
			}
			Diagnostic.Debug.DebugWriteLine(" --- RoomDeviceListMenu.DeviceChanged: " + ((device == null) ? "NULL" : device.Label) + " END");
		}

		void RepositionContext()
		{
			// Aligns the context menu vertically with the selected item.
			_contextMenu.Y = _list[SelectedIndex].Y;
		}

		void RollBackRoomDeviceListSort()
		{
			if (_reorderedIndexes == null || _reorderedIndexes.Count == 0)
			{
				return;
			}
			try
			{
				// Single throws if zero or several recorded devices have an Order equal to
				// SelectedIndex. That exception, and a null Tag in the loop, end up in the empty
				// catch, which leaves the Orders and the snapshot as they were.
				Device d = _reorderedIndexes.Keys.Single(f => f.Order == SelectedIndex);
				bool orderResumed = false;
				for (int i = 0; i < _list.Count; i++)
				{
					Device fav = _list[i].Tag as Device;
					// Flags whether any device's Order differed from its recorded position, so the
					// sort and selection events fire only when the order actually changes.
					if (fav.Order != _reorderedIndexes[fav])
					{
						orderResumed = true;
					}
					fav.Order = _reorderedIndexes[fav];
				}
				_reorderedIndexes = null;
				SetDevices(_devices);
				SelectedIndex = IndexOf(d);

				if (orderResumed)
				{
					FireListSorted();
					FireIndexSelected();
				}
			}
			catch (Exception)
			{ }
		}

		void SortRoomDeviceList()
		{
			// Set when any device's stored Order differed from its array position. Example: Orders
			// 0,2,1 become 0,1,2, the flag is set, and FireListSorted runs; Orders already 0,1,2
			// raise no event.
			bool isAlreadyOrdered = false;
			_reorderedIndexes = new Dictionary<Device, int>();
			if (_devices != null)
			{
				for (int j = 0; j < _devices.Length; j++)
				{
					_reorderedIndexes.Add(_devices[j], j);
					if (_devices[j].Order != j)
					{
						isAlreadyOrdered = true;
					}
					_devices[j].Order = j;
				}
			}
			if (isAlreadyOrdered)
			{
				FireListSorted();
			}
		}

		protected virtual void RoomDeviceList_IndexDragged(int i)
		{
			RepositionContext();
			// Shows the context menu next to the dragged item, placed by RepositionContext.
			_contextMenu.Visible = true;
		}

		protected virtual void RoomDeviceList_IndexDropped(int i)
		{
			if (i >= 0 && i < _list.Count)
			{
				(_list[i] as Button).IsPressed = false;
			}
			_list.ClipControls = true;
			SortRoomDeviceList();
			// Releases the context menu with a dummy up event at (0, 0) once the new order is
			// recorded.
			_contextMenu.HandleUp(0, 0);
		}

		protected override void _list_IndexPressed(int i)
		{
			base._list_IndexPressed(i);
			Button newSelection = null;
			bool pressed = false;
			// An in-range index marks that button pressed. Any other index clears the pressed
			// state of the current selection instead.
			if (i >= 0 && i < _list.Count)
			{
				newSelection = _list[i] as Button;
				pressed = true;
			}
			else if (SelectedIndex >= 0 && SelectedIndex < _list.Count)
			{
				newSelection = _list[SelectedIndex] as Button;
			}
			if (newSelection != null)
			{
				newSelection.IsPressed = pressed;
			}
		}

		protected override void _list_IndexSelected(int i)
		{
			base._list_IndexSelected(i);
			DeviceListIndexSelected(i);
		}

		public void DeviceListIndexSelected(int i)
		{
			// Selection changes are ignored while the setup-device wizard is active.
			if (NevoSmart.IsInSetupDeviceWizard())
				return;
			SelectedIndex = i;
			if (i >= 0 && i < _list.Count)
			{
				// For an in-range index, _room must already be set. The choice is saved per room
				// registration number and mirrored on the Room itself.
				AppSettings.Instance.SetDefaultDevice(_room.RegistrationNumber, _list[i].Tag as Device);
				_room.DefaultDevice = (_list[i].Tag as Device);
			}
			FireIndexSelected();
		}
		
		#region IDeviceListView Members


		public DeviceItem GetDeviceItem(Device device)
		{
			return null;
		}

		/// <summary>
		/// Matches by reference equality on each item's Tag and gives -1 when no item holds the
		/// device.
		/// </summary>
		public int IndexOf(Device device)
		{
			int index = -1;
			for (int i = 0; i < _list.Count; i++)
			{
				if (_list[i].Tag == device)
				{
					index = i;
					break;
				}
			}

			return index;
		}

		public void SelectValidDevice()
		{
		}

		public void SetSelectionToDevice(Device device)
		{
			SelectedIndex = IndexOf(device);
			_list.EnsureItemIsVisible(SelectedIndex);
		}

		public void EnsureSelectedDeviceVisible()
		{
		}

		public event EventHandler OnRoomDeviceListSorted;
		#endregion
	}
}
