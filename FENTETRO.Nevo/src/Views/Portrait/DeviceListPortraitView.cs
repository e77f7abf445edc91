/*
 * Shows a room's devices in a portrait layout. It uses a 3D wheel for up to six devices and a
 * three-column grid for more. Setting Room subscribes to the room's DeviceChanged notifications
 * and rebuilds the items through SetDevices, which picks the active view via SetOrientation. Both
 * views feed one shared set of select, drag and drop handlers. Dragging in an editable room places
 * a context menu beside the item, and dropping persists the new order. Menu choices run on a task
 * that first rolls back the last sort and then raises edit, delete or label events.
 */
using System;
using System.Drawing;
using System.Linq;
using com.fentetro.nevo.render;
using Config;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.ImportUCEActivities;
using FENTETRO.Nevo.Controls.Menu;
using FENTETRO.Nevo.Interfaces;
using FENTETRO.Nevo.Utils;
using FENTETRO.Nevo.Views.Interfaces;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Views.Portrait
{
	public class DeviceListPortraitView : Panel, IDeviceListView, IDisableOnMacro
	{
		#region Constants and Fields

		private const int ContextMenuShiftDistance = 0;

		/// <summary>
		/// Column count of the grid; the drag handler also uses it to tell the first row from later
		/// rows.
		/// </summary>
		private const int COUNT_ITEMS_IN_ROW=3;

        /// <summary>
        /// Device count above which SetOrientation picks the grid: 6 devices use the wheel, 7 use
        /// the grid.
        /// </summary>
        private const int MaxCountToWheel = 6;

        /// <summary>
        /// Either _listWheel or _listGrid; every index passed by the views' events and by
        /// SelectedIndex is resolved against this view.
        /// </summary>
        private Panel _activeView;

		private readonly DeviceListMenu _contextMenu;

		private readonly DialogBox _deleteDeviceDialog;

		/// <summary>
		/// Holds the array last given to SetDevices with at least one device; any other call resets
		/// it to null.
		/// </summary>
		private Device[] _devices;

		private int _gridHeight;

		private int _gridY;

		private GridListPanel _listGrid;

		private ListWheel3D _listWheel;

		private Button _powerInputButton;

		private Room _room;

		private Label _roomLabel;

        //index of device that used for ucecommands such as context menu and drag and drop
		private DeviceItem _selectedItem;

        /// <summary>
        /// Set while a UCE mode switch task runs, so further selections don't start another switch.
        /// </summary>
        private bool _switchMode;
		private readonly NevoTheme _theme;

		private DeviceViewPortraitMode _viewMode;

		/// <summary>
		/// Panel height and Y are set from the wheel or grid pair whenever the mode is applied.
		/// </summary>
		private int _wheelHeight;

		private int _wheelY;

		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// The initial mode comes from AppSettings and stays in force until SetDevices receives a
		/// non-empty list and recomputes it from the device count.
		/// </summary>
		public DeviceListPortraitView(int width, int height, NevoTheme theme)
			: base(width, height)
		{
			_theme = theme;

			_wheelHeight = height;
			_gridHeight = height;

			_contextMenu = new DeviceListMenu(_theme);
			_contextMenu.ContextMenuPosition = Direction.Top;
			_contextMenu.ContextMenuOrientation = Orientation.Horizontal;
			_contextMenu.OnContextMenuEvent += OnContextMenuEvent;

			_deleteDeviceDialog = new DeleteItemDialog(_theme, NevoResourceManager.GetString("ConfirmDeleteDeviceTitle"), NevoResourceManager.GetString("ConfirmDeleteDeviceMessage"));
			_listWheel = new ListWheel3D(width - 20, height - 60);
			// Item size comes from the theme; the grid reuses the same size below.
			_listWheel.ItemSize = new Size(_theme.GetWidth(NevoTheme.Elements.DeviceItem), _theme.GetHeight(NevoTheme.Elements.DeviceItem));
			Add(10, 30, _listWheel);

			_listWheel.IndexSelected += DeviceListIndexSelected;
			_listWheel.IndexDragged += DeviceListPortraitView_IndexDragged;
			_listWheel.IndexDropped += DeviceListPortraitView_IndexDropped;
			_viewMode = AppSettings.Instance.DeviceViewInPortraitMode;

			_listGrid = new GridListPanel(width, height, Orientation.Vertical, COUNT_ITEMS_IN_ROW);
			_listGrid.ScrollPositionColor = Color.FromArgb(119, 102, 66);
			_listGrid.Padding = 20;
			_listGrid.ItemSize = _listWheel.ItemSize;

			Add(0, 50, _listGrid);

			_listGrid.IndexSelected += DeviceListIndexSelected;
			_listGrid.IndexDragged += DeviceListPortraitView_IndexDragged;
			_listGrid.IndexDropped += DeviceListPortraitView_IndexDropped;

			_powerInputButton = new Button(
				new Image(_theme[NevoTheme.Setup.power_button]),
				new Image(_theme[NevoTheme.Setup.power_button_down]),
				null, null);

			_powerInputButton.Clicked += _powerInputButton_Clicked;

			Add(2, 50, _powerInputButton);

			_roomLabel = new Label(string.Empty, _theme.GetFont(16), width - 100, 30, Alignment.Center);
			_roomLabel.Truncate = true;

			Add(50, -5, _roomLabel);

			// Delete and edit requests raised from the context menu are routed back into this
			// class's own handlers.
			IndexDelete += DeviceListPortraitView_IndexDelete;
			IndexEdit +=DeviceListPortraitView_IndexEdit;
			// With no devices yet, this shows the configured view empty and hides the power
			// button.
			UpdateView();
		}

		#endregion

		#region Public Events

		public event NevoSmartDelegates.DeviceActionDelegate DeviceEdit;

		public event NevoSmartDelegates.DeviceActionDelegate EditDeviceLabel;

		public event IntDelegate IndexEdit;

		public event IntDelegate IndexDelete;

		public event IntDelegate IndexSelected;

		public event EmptyDelegate ItemsReordered;

		public event EmptyDelegate PowerInputButtonClicked;

		#endregion

		#region Public Properties

		public Device[] Devices
		{
			get { return _devices; }
		}

		public Room Room
		{
			get { return _room; }
			set
			{
				// Unsubscribes the previous room first, so a replaced room no longer rebuilds this
				// view.
				if (_room != null)
				{
					_room.DeviceChanged -= OnRoomDeviceChanged;
				}
				_room = value;

				if (_room != null)
				{
					_roomLabel.Value = _room.Label;
					_room.DeviceChanged += OnRoomDeviceChanged;
					SetDevices(_room.Devices);

					// For a non-editable room, the import manager is paused while the current UCE
					// mode is queried. The device whose UCEId matches that mode becomes the
					// default device. An empty mode leaves the default unchanged.
					if (!_room.IsEditable)
					{
						UCEActivityImportManager.Instance.Pause();

						string mode = FENTETRO.Services.BlasterManager.Singleton.GetUCECurrentMode();
						if (!string.IsNullOrEmpty(mode))
						{
							var defaultDevice = _room.Devices.Where(d => d.UCEId == mode).FirstOrDefault();
							if (defaultDevice != null)
							{
								_room.DefaultDevice = defaultDevice;
							}
						}
						else
						{
							var tmp = FENTETRO.Services.BlasterManager.Singleton.LastBlasterReturnStatus;
						}

						UCEActivityImportManager.Instance.Resume();
					}
				}
				else
				{
					SetDevices(null);
					_roomLabel.Value = string.Empty;
				}
			}
		}

        //index of device that represented in GUI
		public int SelectedIndex
		{
			// Reads from the active view only, so the same number can refer to a different item
			// after the mode changes.
			get
			{
				if (_activeView == _listGrid)
				{
					return _listGrid.SelectedIndex;
				}
				else
				{
					return _listWheel.SelectedIndex;
				}
			}
			set
			{
				if (_activeView == _listGrid)
				{
					_listGrid.SelectedIndex = value;
				}
				else 
				{
					_listWheel.SelectedIndex = value;
				}
			}
		}

		public DeviceItem SelectedItem
		{
			get { return _selectedItem; }
		}

		public int WheelY
		{
			get
			{
				return _wheelY;
			}

			// The grid sits 25 pixels above the wheel, so WheelY 100 gives a grid Y of 75. These
			// values take effect the next time a mode is applied.
			set
			{
				_wheelY = value;
				_gridY = value - 25;
			}
		}

		#endregion

		#region Methods

		private void DeviceListPortraitView_IndexDelete(int i)
		{
			// Remembers the item so OnDeleteDeviceDialogResult knows which device to delete. The
			// dialog text is formatted with the device's label.
			_selectedItem = _activeView[i] as DeviceItem;
		   if (_selectedItem != null && _selectedItem.Device!=null)
		   {
		       _deleteDeviceDialog.SetInformation(
                    NevoResourceManager.GetString("ConfirmDeleteDeviceTitle"),
                    string.Format(NevoResourceManager.GetString("ConfirmDeleteDeviceMessage"),
		                          _selectedItem.Device.Label),
		           true);
		       RootApp.ShowPopup(_deleteDeviceDialog, OnDeleteDeviceDialogResult);
		   }
           
		}

		private void DeviceListPortraitView_IndexDragged(int i)
		{
			// The menu appears only in an editable room, never during shortcut recording, and only
			// if the currently selected device has a CodeSet.
			if (_room != null && _room.IsEditable && !MasterControl.Instance.IsShortcutRecordingInProgress)
			{
				Device device = GetSelectedDevice();
				if (device == null || string.IsNullOrEmpty(device.CodeSet))
				{
					return;
				}
				
				if (_activeView == _listGrid && _selectedItem != null)
				{
					if (_activeView[i] == _selectedItem)
					{
						_selectedItem.Selected = false;
					}
				}
				// Dif centres the menu over the item. Example: menu width 300 and item width 100
				// give Dif 100. An item at X 50 puts the menu at X 0. An item at X 200 puts it at
				// X 100, provided 200+100+100 does not exceed Width.
				int Dif = _contextMenu.Width/2 - _activeView[i].Width/2;

				if (_activeView[i].X < Dif)
				{
					_contextMenu.X = 0;
				}
				else if (_activeView[i].X + _activeView[i].Width + Dif > Width)
				{
					_contextMenu.X = Width - _contextMenu.Width;
				}
				else
				{
					_contextMenu.X = _activeView[i].X - Dif;
				}

				// On the wheel the menu sits above the item. In the grid, items from the second
				// row on get it above, while first-row items get it one menu height lower. For
				// example, i=2 gets it lower and i=3 gets it above.
				if (_activeView == _listWheel)
				{
					_contextMenu.Y = _activeView[i].Y - _contextMenu.Height;
				}
				else
				{
					int delta = _contextMenu.Height;
					_contextMenu.Y = (i >= COUNT_ITEMS_IN_ROW ) ? _activeView[i].Y - delta : _activeView[i].Y + delta;
				}
				_contextMenu.Visible = true;
			}
		}

		private void DeviceListPortraitView_IndexDropped(int i)
		{
			// Restores the highlight cleared during the drag, persists the order, and closes a
			// still-open menu through HandleUp at 0,0.
			if (_selectedItem != null)
			{
				_selectedItem.Selected = true;
				SortDevices();
				if (_contextMenu.Visible)
				{
					_contextMenu.HandleUp(0, 0);
				}
			}
		}

		private void DeviceListPortraitView_IndexEdit(int i)
		{
			 // Raises DeviceEdit for the item, then refreshes the item's displayed state.
			 var selectedDevice = _activeView [i] as DeviceItem;
			if (DeviceEdit != null)
				DeviceEdit (selectedDevice.Device);
			selectedDevice.UpdateState ();
		}

		/// <summary>
		/// Reference search over the active view; returns -1 when no item holds that device.
		/// </summary>
		private int FindDeviceIndex(Device device)
		{
			int index = -1;

			for (int i = 0; i < _activeView.Count; i++)
			{
				if (_activeView[i] is DeviceItem && ((DeviceItem)_activeView[i]).Device == device)
				{
					index = i;
					break;
				}
			}
			return index;
		}

		private void FireItemsReordered()
		{
			if (ItemsReordered != null)
			{
				ItemsReordered();
			}
		}

		private Device GetSelectedDevice()
		{
			Device device = null;
			// Goes through SelectedIndex, so the result follows whichever view is active; null
			// when nothing is selected.
			if (SelectedIndex > -1)
			{
				var item = _activeView[SelectedIndex] as DeviceItem;
				if (item != null)
				{
					device = item.Device;
				}
			}
			return device;
		}

		private void OnContextMenuEvent(ContextEvent eventType)
		{
			// Starts the handling with Task.Factory.StartNew, so this returns before the menu
			// choice is processed.
			System.Threading.Tasks.Task.Factory.StartNew(() => ThreadHandleContextMenuEvent(eventType));
		}

		private void OnRoomDeviceChanged(Configuration.ChangeType change, Device device)
		{
			Debug.DebugWriteLine(" --- DevicePortraitView.DeviceChanged: "+(device==null?"NULL":device.Label));

			// For a selection change, the old highlight is cleared, the matching item is
			// highlighted, SelectedIndex is set (to -1 if not found), and the grid scrolls to it.
			if (change == Configuration.ChangeType.Selection)
			{
				if (_selectedItem != null)
				{
					_selectedItem.Selected = false;
				}

				_selectedItem = null;
				int index = FindDeviceIndex(device);
				if (index != -1)
				{
					_selectedItem = _activeView[index] as DeviceItem;

					if (_selectedItem != null)
					{
						_selectedItem.Selected = true;
					}
				}
				SelectedIndex = index;

				if (_activeView == _listGrid)
				{
					_listGrid.EnsureItemIsVisible(index);
				}
			}
			else
			{
				// Any other change rebuilds the whole list. After an Add, the new device is
				// selected and IndexSelected is raised with its index.
				SetDevices(_room.Devices);

				if (change == Configuration.ChangeType.Add)
				{
					int i = FindDeviceIndex(device);
					if (i >= 0 && i < _activeView.Count)
					{
						_selectedItem = _activeView[i] as DeviceItem;
						_selectedItem.Selected = true;
					}
					SelectedIndex = i;

					if (IndexSelected != null)
					{
						IndexSelected(i);
					}

					if (_activeView == _listGrid)
					{
						_listGrid.EnsureItemIsVisible(i);
					}
				}
			}
		}

		private void RollBackLastDeviceSort()
		{
			try
			{
				// Captures the device whose Order equals the current index before rolling back.
				// Afterwards that same device is reselected at its new position and ItemsReordered
				// fires. Any exception, such as Single matching none or several, is only logged.
				var selectedDevice = Utils.Config.LastOrderedDevices.Keys.Single(f => (f).Order == SelectedIndex);

				var result = Utils.Config.RollBackLastDevicesSort(_activeView.Cast<DeviceItem>().ToList().Cast<IOrderable<Device>>().ToList());

				SetDevices(result.Select(f => f.OrderableConfigEntity).ToArray());

				var item = result.Single(f => f.OrderableConfigEntity == selectedDevice) as DeviceItem;
				SelectedIndex = result.IndexOf(item);
				DeviceListIndexSelected(SelectedIndex);
				FireItemsReordered();
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
			}
		}

		private void SetOrientation(Device[] devices)
		{
			// Same layout switch as UpdateView, but the mode is derived from the device count
			// rather than from settings.
			_viewMode = devices.Length > MaxCountToWheel ? DeviceViewPortraitMode.Grid : DeviceViewPortraitMode.Wheel;

			if (_viewMode == DeviceViewPortraitMode.Grid)
			{
				Height = _gridHeight;
				_listGrid.Height = _gridHeight;
				_listWheel.Visible = false;
				_listGrid.Visible = true;
				_activeView = _listGrid;
				Y = _gridY;
			}
			else
			{
				Height = _wheelHeight;
				_listWheel.Height = _wheelHeight;
				_listWheel.Visible = true;
				_listGrid.Visible = false;
				_activeView = _listWheel;
				Y = _wheelY;
			}
		}

		private void SortDevices() {
			// ItemsReordered fires only when the config reports that sorting returned true.
			if (Utils.Config.SortDevices(_activeView.Cast<IOrderable<Device>>().ToList())) {
				Debug.DebugWriteLine("FireItemsReordered...");
				FireItemsReordered ();
			}
		}

		private void ThreadHandleContextMenuEvent(ContextEvent eventType)
		{
			// The rollback runs before every choice, Customize included. Edit and Delete therefore
			// receive the index reselected by the rollback.
			RollBackLastDeviceSort();
			switch (eventType)
			{
				case ContextEvent.Edit:
					if (IndexEdit != null)
					{
						IndexEdit(SelectedIndex);
					}
					break;
				case ContextEvent.Delete:
					if (IndexDelete != null)
					{
						IndexDelete(SelectedIndex);
					}
					break;

				case ContextEvent.EditLabel:
					{
						Device device = GetSelectedDevice();
						if (EditDeviceLabel != null && device != null && !string.IsNullOrEmpty(device.CodeSet))
						{
							EditDeviceLabel(device);
						}
						break;
					}
				case ContextEvent.Customize:
					break;
			}
		}

		void _powerInputButton_Clicked (com.fentetro.nevo.render.Button sender)
		{
			if (PowerInputButtonClicked != null)
			{
				PowerInputButtonClicked ();
			}	
		}

		protected void OnDeleteDeviceDialogResult(Popup p)
		{
		    // Uses the item stored by the delete handler; nothing is deleted unless the result is
		    // Ok.
		    if (p.DialogResult == PopupResult.Ok)
		    {
		        NevoSmart.Instance.SetupDeviceControl.DeleteRealDevice(_selectedItem.Device);
		    }
		}


		#endregion

		public override void Deactivated()
		{
			base.Deactivated();
			// After this the view stops following room changes; only the Room setter subscribes
			// again.
			if (_room != null)
			{
				_room.DeviceChanged -= OnRoomDeviceChanged;
			}
		}

		public virtual void DeviceListIndexSelected(int i)
		{
			// Avoid Selecting last device while the setup device wizard is displayed
			if (NevoSmart.IsInSetupDeviceWizard())
			{
				return;
			}

			// During shortcut recording, picking a device without a CodeSet snaps the selection
			// back to the room's default device.
			if (MasterControl.Instance.IsShortcutRecordingInProgress && i >= 0 && i < _activeView.Count)
			{
				Device device = ((DeviceItem)_activeView[i]).Device;
				if (device != null && string.IsNullOrEmpty(device.CodeSet))
				{
					SelectedIndex = FindDeviceIndex(_room.DefaultDevice);
					return;
				}
			}

			SelectedIndex = i;
			if (SelectedIndex >= 0 && SelectedIndex < _activeView.Count)
			{
				var selectedItem = _activeView[i] as DeviceItem;
				// Disabled items stay selected in the view, but they neither change the default
				// device nor raise IndexSelected.
				if (selectedItem != null && selectedItem.IsDisabled)
				{
				    return;
				}

				// UCE devices switch mode on a background task, with the import manager paused
				// around the blaster call.
				if (selectedItem != null && selectedItem.Device != null && selectedItem.Device.IsUCEDevice && !_switchMode)
				{
					System.Threading.Tasks.Task.Factory.StartNew(() =>
						{
							_switchMode = true;
							UCEActivityImportManager.Instance.Pause();

							bool result = FENTETRO.Services.BlasterManager.Singleton.UCESwitchMode(selectedItem.Device.ModeKey, selectedItem.Device.Name);
							Debug.DebugWriteLine("---------- UCE Switch device to: " + selectedItem.Device.Name + " result = " + result);

							UCEActivityImportManager.Instance.Resume();
							_switchMode = false;
						});
				}

				// The picked device becomes the room's default before listeners hear of the
				// selection.
				_room.DefaultDevice = ((DeviceItem)_activeView[i]).Device;
				if (IndexSelected != null)
				{
					IndexSelected(i);
				}
			}
		}

		public void Disable(bool disable)
		{
			// Only wheel items are touched. Disabling marks items whose CodeSet is null, and
			// enabling clears the flag on every item.
			_contextMenu.Enabled = !disable;
			foreach (var item in _listWheel)
			{
				var deviceItem = item as DeviceItem;
				deviceItem.IsDisabled = (disable && deviceItem.Device.CodeSet == null);
			}
		}

		public override bool Draw(int deltaMs)
		{
			bool redraw = base.Draw(deltaMs);
			// The menu is drawn after the lists, so it overlays them.
			if (_contextMenu.Visible)
			{
				Draw(deltaMs, _contextMenu);
			}
			return redraw;
		}

		public DeviceItem GetDeviceItem(Device device)
		{
			// Returns null for a null device or when no item in the active view holds it.
			return  device == null
				? null
				: (DeviceItem)_activeView.Where(t => (t as DeviceItem).Device == device).FirstOrDefault();
		}

		public override void HandleMove(int x, int y)
		{
			base.HandleMove(x, y);
			// Move events are forwarded while the menu is open, so a drag can continue over it.
			if (_contextMenu.Visible)
			{
				_contextMenu.HandleMove(x, y);
			}
		}

		public void SelectValidDevice()
		{
			// Acts only when the remembered item is disabled. It then selects the first enabled
			// item, or does nothing if there is none.
			if (_selectedItem != null && !_selectedItem.Enabled)
			{
				for (int i = 0; i < _activeView.Count; i++)
				{
					if (_activeView[i] is DeviceItem && ((DeviceItem)_activeView[i]).Enabled)
					{
						SelectedIndex = i;
						DeviceListIndexSelected(i);
						break;
					}
				}
			}
		}

		public void SetDevices(Device[] devices)
		{
			// Both views are emptied first. For a null or empty array the active view stays as it
			// was and the power button is hidden.
			_listGrid.Clear();
			_listWheel.Clear();

			_devices = null;

			bool powerKeyRequired = false;

			if (devices != null && devices.Length > 0)
			{
				SetOrientation(devices);

				{
					_devices = devices;

					var size = new Size();
					foreach (Device d in _devices)
					{
						_activeView.Add(0, 0, new DeviceItem(_theme, d));

						size = new Size(Math.Max(size.Width, _activeView[0].Width), Math.Max(size.Height, _activeView[0].Height));

						if (!string.IsNullOrEmpty(d.CodeSet))
						{
							// The power button is shown when at least one device has a CodeSet.
							powerKeyRequired = true;
						}
					}

					if (_activeView == _listGrid)
					{
						_listGrid.ItemSize = size;
					}
					else
					{
						_listWheel.ItemSize = size;
					}
				}

				// When no order was ever assigned, devices get 0..n-1 in array order; three zeros
				// become 0, 1, 2.
				if (_devices.All(f => f.Order == 0))
				{
					for (var i = 0; i < _devices.Length; i++)
					{
						_devices[i].Order = i;
					}
				}

				// Every rebuild starts with nothing selected; callers reapply the selection
				// themselves.
				SelectedIndex = -1;
			}
			_powerInputButton.Visible = powerKeyRequired;
			NevoSmart.Instance.RequestRedraw();
		}

		public void SetSelectionToDevice(Device device)
		{
			// Takes the same path as a room selection notification.
			OnRoomDeviceChanged(Configuration.ChangeType.Selection, device);
		}

		public void UpdateView()
		{
			// Keeps the index before rebuilding and reapplies it to the rebuilt view. SetDevices
			// may still switch the mode based on the count.
			int selectedIndex = SelectedIndex;

			if (_viewMode == DeviceViewPortraitMode.Grid)
			{
				Height = _gridHeight;
				_listGrid.Height = _gridHeight;
				_listWheel.Visible = false;
				_listGrid.Visible = true;
				_activeView = _listGrid;
				Y = _gridY;
			}
			else
			{
				Height = _wheelHeight;
				_listWheel.Height = _wheelHeight;
				_listWheel.Visible = true;
				_listGrid.Visible = false;
				_activeView = _listWheel;
				Y = _wheelY;
			}

			SetDevices(_devices);
			if (selectedIndex != -1)
			{
				_selectedItem = _activeView[selectedIndex] as DeviceItem;
				if (_selectedItem != null)
				{
					_selectedItem.Selected = true;
				}
				SelectedIndex = selectedIndex;
			}
        }

		/// <summary>
		///  AutoShow power button as a new GUI element was added at the top of 
		///  the panel. we need to ensure the first element is visible.
		/// </summary>
		public void EnsureSelectedDeviceVisible()
		{
			// Only in grid mode
			if (_activeView == _listGrid)
			{
				int selectedIndex = SelectedIndex;
				if (selectedIndex < 0)
				{
					// Falls back to the room's default device when nothing is selected.
					selectedIndex =  FindDeviceIndex(_room.DefaultDevice);
				}
				_listGrid.EnsureItemIsVisible(selectedIndex);
			}
		}
	}
}
