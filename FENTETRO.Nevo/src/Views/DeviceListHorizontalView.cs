/*
 * Shows one room's devices as a horizontal strip of selectable items, with the room's label above
 * the strip and a power button to its left. Dragging an item in an editable room opens a context
 * menu above it. Menu choices run on a background task, which first undoes the last device sort
 * and then raises edit, rename or delete events; delete asks for confirmation in a dialog. Picking
 * an item stores it as the room's default device and, for UCE devices, switches the blaster mode
 * on another task. Changes to the room's devices come back through the room's DeviceChanged event.
 * That event either moves the selection mark or rebuilds the whole strip.
 */
namespace FENTETRO.Nevo.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using FENTETRO.Nevo;
    using FENTETRO.Nevo.Config;
    using FENTETRO.Nevo.Controls;
    using FENTETRO.Nevo.Controls.Menu;
    using FENTETRO.Nevo.Interfaces;
    using FENTETRO.Nevo.Utils;
    using FENTETRO.Nevo.Views.Interfaces;

    using com.fentetro.nevo.render;
    using Button = com.fentetro.nevo.render.Button;

    using FENTETRO.NevoCommon.Diagnostic;
    using FENTETRO.Services;
    using FENTETRO.Nevo.Controls.ImportUCEActivities;
    using System.Threading.Tasks;

    public class DeviceListHorizontalView : Panel, IDeviceListView, IView, IDisableOnMacro
    {
        /// <summary>
        /// Used three ways: as the list padding, as the power button's downward shift, and as how
        /// far the context menu overlaps the item it sits above.
        /// </summary>
        const int ContextMenuShiftDistance = 20;
        /// <summary>
        /// Sets both the strip's left x and its ShiftSize, and the power button's x, which is 50 /
        /// 25 = 2.
        /// </summary>
        const int DeviceListLeftOffset = 50;
        /// <summary>
        /// Together with the left offset this takes 100 pixels from the strip's width; an 800-wide
        /// view gets a 700-wide strip.
        /// </summary>
        const int DeviceListLeftVisbleMargin = 50;
        const int DeviceListTopOffset = 34;

        protected DeviceListMenu _contextMenu;
        protected DialogBox _deleteDeviceDialog;
        protected DeviceShiftedListPanel _deviceList;
        protected Device[] _devices;
        protected string _deviceType;
        protected GLFont _font;
        protected Button _powerInputButton;
        protected Room _room;
        protected DeviceItem _selectedItem;
        protected NevoTheme _theme;
        private Label _roomLabel;
        private bool _switchMode;

        /// <summary>
        /// The second base argument is the theme's device item width, and the strip uses the same
        /// value, so the panel fits one row of items.
        /// </summary>
        public DeviceListHorizontalView(int width, NevoTheme theme) :
            base(width, theme.GetWidth(NevoTheme.Elements.DeviceItem))
        {
            this._deviceList = new DeviceShiftedListPanel(
                width - DeviceListLeftOffset - DeviceListLeftVisbleMargin,
                theme.GetWidth(NevoTheme.Elements.DeviceItem), Orientation.Horizontal);
            this._deviceList.CenterItems = true;
            this._theme = theme;
            this._font = theme.GetFontFor(NevoTheme.Elements.DeviceItem);
            this._deviceList.ScrollPositionColor = System.Drawing.Color.FromArgb(119, 102, 66);
            this._deviceList.ItemSize = new System.Drawing.Size(this._theme.GetWidth(NevoTheme.Elements.DeviceItem),
                this._theme.GetHeight(NevoTheme.Elements.DeviceItem));
            this._deviceList.ShiftSize = DeviceListLeftOffset;
            this._deviceList.Padding = ContextMenuShiftDistance;

            this._contextMenu = new DeviceListMenu(this._theme);
            this._contextMenu.ContextMenuPosition = Direction.Top;
            this._contextMenu.ContextMenuOrientation = Orientation.Horizontal;
            // Menu choices go to OnContextMenuEvent, which hands the work to a task instead of
            // running it in the menu's own call.
            this._contextMenu.OnContextMenuEvent += this.OnContextMenuEvent;

            this._deleteDeviceDialog = new DeleteItemDialog(this._theme, NevoResourceManager.GetString("ConfirmDeleteDeviceTitle"),
                NevoResourceManager.GetString("ConfirmDeleteDeviceMessage"));

            // IndexEdit and IndexDelete are this view's own public events; they are raised from
            // ThreadHandleContextMenuEvent, so the handlers below run next to any outside
            // subscribers.
            this._deviceList.IndexSelected += OnDeviceListIndexSelected;
            this._deviceList.IndexDragged += this.DeviceListHorizontalView_IndexDragged;
            this._deviceList.IndexDropped += this.DeviceListHorizontalView_IndexDropped;
            this.IndexEdit += this.DeviceListHorizontalView_IndexEdit;
            this.IndexDelete += this.DeviceListHorizontalView_IndexDelete;

            // The strip sits at (50, 34), under the room label, which is placed at y 10.
            this.Add(DeviceListLeftOffset, DeviceListTopOffset, this._deviceList);

            this._powerInputButton = new Button(new Image(this._theme[NevoTheme.Setup.power_button]),
                new Image(this._theme[NevoTheme.Setup.power_button_down]), null, null);
            this._powerInputButton.Clicked += this._powerInputButton_Clicked;
            // Puts the button at x 2, centres it vertically on the panel, and then moves it 20
            // pixels down.
            this.Add(DeviceListLeftOffset / 25, this.CenterY - _powerInputButton.CenterY + ContextMenuShiftDistance,
                this._powerInputButton);

            // The label is as wide as the strip and cuts off room names that are too long.
            this._roomLabel = new Label(string.Empty, _theme.GetFont(16), width - DeviceListLeftOffset - DeviceListLeftVisbleMargin, 30);
            this._roomLabel.Truncate = true;
            this.Add(DeviceListLeftOffset, 10, this._roomLabel);
        }

        public Device[] Devices
        {
            get { return this._devices; }
        }

        /// <summary>
        /// The setter detaches from the old room before it swaps rooms, so only the current room's
        /// changes reach OnRoomDeviceChanged.
        /// </summary>
        public Room Room
        {
            get { return this._room; }
            set
            {
                if (this._room != null)
                {
                    this._room.DeviceChanged -= this.OnRoomDeviceChanged;
                }

                this._room = value;

                if (this._room != null)
                {
                    this._roomLabel.Value = this._room.Label;
                    this._room.DeviceChanged += this.OnRoomDeviceChanged;
                    this.SetDevices(this._room.Devices);
                    // For a room that can't be edited, the UCE import manager is paused while the
                    // current UCE mode is read. The room device whose UCEId equals that mode
                    // becomes DefaultDevice; if none matches, DefaultDevice stays as it was.
                    if (!this._room.IsEditable)
                    {
                        UCEActivityImportManager.Instance.Pause();
                        string mode = BlasterManager.Singleton.GetUCECurrentMode();
                        Device device = null;
                        if (!string.IsNullOrEmpty(mode))
                        {
                            device = this._room.Devices.Where(d => d.UCEId == mode).FirstOrDefault();
                            if (device != null)
                            {
                                this._room.DefaultDevice = device;
                            }
                        }
                        else
                        {
                            var val = BlasterManager.Singleton.LastBlasterReturnStatus;
                        }

                        UCEActivityImportManager.Instance.Resume();
                    }
                }
                else
                {
                    // Clearing the room empties the strip and, through SetDevices(null), hides the
                    // power button.
                    this.SetDevices(null);
                    this._roomLabel.Value = string.Empty;
                }
            }
        }

        /// <summary>
        /// A value of -1 means no selection; SetDevices resets the strip to that value.
        /// </summary>
        public virtual int SelectedIndex
        {
            get { return this._deviceList.SelectedIndex; }
            set { this._deviceList.SelectedIndex = value; }
        }

        /// <summary>
        /// In this class it is set only by the delete handler and by OnRoomDeviceChanged, not by
        /// DeviceListIndexSelected.
        /// </summary>
        public DeviceItem SelectedItem
        {
            get { return this._selectedItem; }
        }

        /// <summary>
        /// Stores the item at i as _selectedItem so that OnDeleteDeviceDialogResult knows which
        /// device to delete, then shows the dialog with the device label put into the message.
        /// </summary>
        private void DeviceListHorizontalView_IndexDelete(int i)
        {
            this._selectedItem = this._deviceList[i] as DeviceItem;

            if (this._selectedItem != null && this._selectedItem.Device != null)
            {
                this._deleteDeviceDialog.SetInformation(NevoResourceManager.GetString("ConfirmDeleteDeviceTitle"),
                    string.Format(NevoResourceManager.GetString("ConfirmDeleteDeviceMessage"), this._selectedItem.Device.Label), true);
                this.RootApp.ShowPopup(this._deleteDeviceDialog, OnDeleteDeviceDialogResult);
            }
        }

        /// <summary>
        /// Opens the context menu only when the room can be edited, no shortcut recording is
        /// running, and the currently selected device (not necessarily item i) has a non-empty
        /// CodeSet.
        /// </summary>
        private void DeviceListHorizontalView_IndexDragged(int i)
        {
            //Added the condition Config.MasterControl.Instance.IsShortcutRecordingInProgress to 
            //prevent the drag (in macro editing) while the device shortcuts are recording
            if (this._room != null && this._room.IsEditable && !MasterControl.Instance.IsShortcutRecordingInProgress)
            {
                Device device = this.GetSelectedDevice();
                if (device != null && !string.IsNullOrEmpty(device.CodeSet))
                {
                    // Removes the selected mark while the menu is open; IndexDropped puts it back.
                    if (this._selectedItem != null && this._deviceList[i] == this._selectedItem)
                    {
                        this._selectedItem.Selected = false;
                    }

                    // Offset that centres the menu over the item. With a 300-wide menu and a
                    // 100-wide item it is 150 - 50 = 100; an item at x 400 in a strip at x 50 puts
                    // the menu at 350, so the menu spans 350–650 and the item 450–550 sits in its
                    // middle.
                    int halfWidth = this._contextMenu.Width / 2 - this._deviceList[i].Width / 2;

                    // Near the left edge the menu is pinned to 0. If centring would push it past
                    // the view's right edge, it is pinned 20 pixels inside that edge.
                    if (this._deviceList[i].X < halfWidth)
                    {
                        this._contextMenu.X = 0;
                    }
                    else if (this._deviceList.X + this._deviceList[i].X + this._deviceList.ItemSize.Width - halfWidth
                        > this.Width)
                    {
                        this._contextMenu.X = this.Width - this._contextMenu.Width - ContextMenuShiftDistance;
                    }
                    else
                    {
                        this._contextMenu.X = this._deviceList.X + this._deviceList[i].X - halfWidth;
                    }

                    // Clamps the menu to the strip's horizontal bounds. This comes last and wins,
                    // so a menu pinned to 0 ends up at the strip's x of 50.
                    if (this._contextMenu.X < this._deviceList.X)
                    {
                        this._contextMenu.X = this._deviceList.X;
                    }
                    else if (this._contextMenu.X + this._contextMenu.Width > this._deviceList.X + this._deviceList.Width)
                    {
                        this._contextMenu.X =
                            this._deviceList.X + this._deviceList.Width - this._contextMenu.Width;
                    }

                    // Puts the menu above the item, with its bottom 20 pixels below the item's
                    // top.
                    this._contextMenu.Y = this._deviceList.Y + this._deviceList[i].Y - this._contextMenu.Height +
                        ContextMenuShiftDistance;

                    this._contextMenu.Visible = true;
                }
            }
        }

        /// <summary>
        /// Marks the item selected again, saves the dropped order through SortDevices, and passes
        /// an up event at the strip's origin to the open menu.
        /// </summary>
        private void DeviceListHorizontalView_IndexDropped(int i)
        {
            if (this._selectedItem != null)
            {
                this._selectedItem.Selected = true;
            }

            this.SortDevices();

            if (this._contextMenu.Visible)
            {
                this._contextMenu.HandleUp(this._deviceList.X, this._deviceList.Y);
            }
        }

        /// <summary>
        /// Raises DeviceEdit with the item's device and then refreshes how the item shows its
        /// state.
        /// </summary>
        private void DeviceListHorizontalView_IndexEdit(int i)
        {
            DeviceItem item = this._deviceList[i] as DeviceItem;
            if (DeviceEdit != null)
            {
                DeviceEdit(item.Device);
            }
            item.UpdateState();
        }

        /// <summary>
        /// Linear search that compares by reference and returns the first matching index, or -1
        /// when no item holds the device.
        /// </summary>
        private int FindDeviceIndex(Device device)
        {
            int index = -1;

            for (int i = 0; i < this._deviceList.Count; i++)
            {
                if (this._deviceList[i] is DeviceItem && ((DeviceItem)this._deviceList[i]).Device == device)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        private void FireItemsReordered()
        {
            if (this.ItemsReordered != null)
            {
                this.ItemsReordered();
            }
        }

        /// <summary>
        /// Returns null when nothing is selected or when the selected entry is not a DeviceItem.
        /// </summary>
        private Device GetSelectedDevice()
        {
            if (this._deviceList.SelectedIndex >= 0)
            {
                var deviceItem = this._deviceList[this._deviceList.SelectedIndex] as DeviceItem;
                if (deviceItem != null)
                {
                    return deviceItem.Device;
                }
            }

            return null;
        }

        /// <summary>
        /// Runs on a task thread. The last sort is rolled back first, so SelectedIndex refers to
        /// the order that existed before the drag. Edit and Delete raise their events with that
        /// index. EditLabel only fires for a device with a CodeSet. Other event types do nothing
        /// after the rollback.
        /// </summary>
        void ThreadHandleContextMenuEvent(ContextEvent eventType)
        {
            this.RollBackLastDeviceSort();

            switch (eventType)
            {
                case ContextEvent.Edit:
                    if (this.IndexEdit != null)
                    {
                        this.IndexEdit(this._deviceList.SelectedIndex);
                    }

                    return;

                case ContextEvent.EditLabel:
                    Device device = this.GetSelectedDevice();
                    if (this.EditDeviceLabel != null && device != null && !string.IsNullOrEmpty(device.CodeSet))
                    {
                        this.EditDeviceLabel(device);
                    }

                    break;

                case ContextEvent.Delete:
                    if (this.IndexDelete != null)
                    {
                        this.IndexDelete(this._deviceList.SelectedIndex);
                    }

                    return;
            }
        }

        private void OnContextMenuEvent(ContextEvent eventType)
        {
            // The menu's callback returns at once, and the handling runs on a thread-pool task.
            Task.Factory.StartNew(() =>
            {
                this.ThreadHandleContextMenuEvent(eventType);
            });
        }

        /// <summary>
        /// ChangeSelection only moves the Selected mark to the given device. Every other change
        /// type rebuilds the strip from the room's devices, which resets the selection to -1. Edit
        /// then also reselects the edited device and raises IndexSelected.
        /// </summary>
        private void OnRoomDeviceChanged(Configuration.ChangeType change, Device device)
        {
            Debug.DebugWriteLine(" --- DeviceListHorizontalView.DeviceChanged: " + ((device == null) ? "NULL" : device.Label));
            if (change == Configuration.ChangeType.ChangeSelection)
            {
                if (this._selectedItem != null)
                {
                    this._selectedItem.Selected = false;
                }
                this._selectedItem = null;

                // A device that isn't in the strip gives index -1, which clears the strip's
                // selection and leaves _selectedItem null.
                int index = this.FindDeviceIndex(device);
                this._deviceList.SelectedIndex = index;
                if (index != -1)
                {
                    this._selectedItem = this._deviceList[index] as DeviceItem;
                    if (this._selectedItem != null)
                    {
                        this._selectedItem.Selected = true;
                        this._deviceList.EnsureItemIsVisible(index);
                    }
                }
            }
            else
            {
                this.SetDevices(this._room.Devices);

                if (change == Configuration.ChangeType.Edit)
                {
                    this._deviceList.SelectedIndex = this.FindDeviceIndex(device);
                    if (this._deviceList.SelectedIndex >= 0 && this._deviceList.SelectedIndex < this._deviceList.Count)
                    {
                        this._selectedItem = this._deviceList[this._deviceList.SelectedIndex] as DeviceItem;
                        this._selectedItem.Selected = true;
                    }
                    //Reloading the device buttons when room is edited
                    if (this.IndexSelected != null)
                    {
                        this.IndexSelected(this._deviceList.SelectedIndex);
                    }
                    this._deviceList.EnsureItemIsVisible(this._deviceList.SelectedIndex);
                }
            }

            Debug.DebugWriteLine(" --- DeviceListHorizontalView.DeviceChanged: " + ((device == null) ? "NULL" : device.Label) + " END");
        }

        /// <summary>
        /// Looks in the stored last ordering for a device whose Order equals the selected index. If
        /// one is found, the config rolls the current items back to that ordering, the strip is
        /// rebuilt from the result, and the device is selected again at its new position through
        /// DeviceListIndexSelected. That call saves the default device and raises IndexSelected.
        /// ItemsReordered fires whether or not a rollback happened, and exceptions are only logged;
        /// for example, Single throws when the device does not appear exactly once.
        /// </summary>
        private void RollBackLastDeviceSort()
        {
            Device selectedDevice = null;
            try
            {
                foreach (var orderedDevicePair in Utils.Config.LastOrderedDevices)
                {
                    if (orderedDevicePair.Key.Order == this._deviceList.SelectedIndex)
                    {
                        selectedDevice = orderedDevicePair.Key;
                        break;
                    }
                }

                if (selectedDevice != null)
                {
                    // The DeviceItems themselves are the IOrderable<Device> entries, and each
                    // one's OrderableConfigEntity is its Device.
                    var sortedDevices = Utils.Config.RollBackLastDevicesSort(
                        this._deviceList.Cast<DeviceItem>().ToList().Cast<IOrderable<Device>>().ToList());
                    this.SetDevices(sortedDevices.Select(f => f.OrderableConfigEntity).ToArray());
                    var deviceToSelect = sortedDevices.Single(f => f.OrderableConfigEntity == selectedDevice) as DeviceItem;
                    this._deviceList.SelectedIndex = sortedDevices.IndexOf(deviceToSelect);
                    this.DeviceListIndexSelected(this._deviceList.SelectedIndex);
                }

                this.FireItemsReordered();
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }

        private void SortDevices()
        {
            // ItemsReordered is raised only when the config reports that it changed the order.
            if (Utils.Config.SortDevices(this._deviceList.Cast<IOrderable<Device>>().ToList()))
            {
                Debug.DebugWriteLine("FireItemsReordered...");
                this.FireItemsReordered();
            }
        }

        public event NevoSmartDelegates.DeviceActionDelegate DeviceEdit;
        public event NevoSmartDelegates.DeviceActionDelegate EditDeviceLabel;
        public event IntDelegate IndexEdit;
        public event IntDelegate IndexDelete;
        public event IntDelegate IndexSelected;
        public event EmptyDelegate ItemsReordered;
        public event EmptyDelegate PowerInputButtonClicked;

        private void _powerInputButton_Clicked(Button sender)
        {
            if (this.PowerInputButtonClicked != null)
            {
                this.PowerInputButtonClicked();
            }
        }

        /// <summary>
        /// Empty by default; a derived view can override it.
        /// </summary>
        protected virtual void AddContentSides(NevoTheme theme)
        {
        }

        protected void OnDeleteDeviceDialogResult(Popup p)
        {
            // Only a Yes answer deletes, and it deletes the device stored by the delete handler.
            if (p.DialogResult == PopupResult.Yes)
            {
                NevoSmart.Instance.SetupDeviceControl.DeleteRealDevice(this._selectedItem.Device);
            }
        }
        /// <summary>
        /// An index outside the strip leaves item null, which is passed on as a deselection. A
        /// disabled item, or the item that is already selected, is not passed on.
        /// </summary>
        protected void OnDeviceListIndexSelected(int i)
        {
            DeviceItem item = null;
            if (i >= 0 && i < this._deviceList.Count)
            {
                item = this._deviceList[i] as DeviceItem;
                this._deviceList.EnsureItemIsVisible(i);
            }

            if ((item != this._selectedItem) && (item == null || !item.IsDisabled))
            {
                this.DeviceListIndexSelected(i);
            }


            // Starts a UCE mode switch for the current selected item's device unless one is
            // already running; _switchMode is set inside the task and cleared when it ends.
            if (_selectedItem != null && this._selectedItem.Device.IsUCEDevice && !_switchMode)
            {
                Task.Factory.StartNew(() =>
                {
                    this._switchMode = true;
                    //pause the UCE scheduler from import activities after deviceid change
                    UCEActivityImportManager.Instance.Pause();
                    // _selectedItem is read inside the task, so the switch uses whatever item is
                    // selected when the task runs.
                    bool retVal = BlasterManager.Singleton.UCESwitchMode(this._selectedItem.Device.ModeKey, this._selectedItem.Device.Name);
                    Debug.DebugWriteLine("---------- UCE Switch device to: " + this._selectedItem.Device.Name + " result = " + retVal.ToString());
                    UCEActivityImportManager.Instance.Resume();
                    this._switchMode = false;
                });
            }
        }

        /// <summary>
        /// Stops listening to the room. Listening only starts again when Room is assigned.
        /// </summary>
        public override void Deactivated()
        {
            base.Deactivated();
            if (this._room != null)
            {
                this._room.DeviceChanged -= this.OnRoomDeviceChanged;
            }
        }

        /// <summary>
        /// Does nothing while the device setup wizard is open. While shortcuts are being recorded,
        /// choosing a device without a CodeSet puts the selection back on the room's default
        /// device. Otherwise it selects i, saves the device as the default under the room's
        /// registration number and on the room, and raises IndexSelected, even for -1.
        /// </summary>
        public virtual void DeviceListIndexSelected(int i)
        {
            if (NevoSmart.IsInSetupDeviceWizard())
            {
                return;
            }

            //Added the condition Config.MasterControl.Instance.IsShortcutRecordingInProgress to 
            //prevent device de-selection while the device shortcuts are recording
            if (MasterControl.Instance.IsShortcutRecordingInProgress && i >= 0 && i < this._deviceList.Count)
            {
                Device device = (this._deviceList[i] as DeviceItem).Device;
                if (device != null && string.IsNullOrEmpty(device.CodeSet))
                {
                    //De-selection of devices... select and show the last chosen device while recording shortcuts
                    this._deviceList.SelectedIndex = this.FindDeviceIndex(this._room.DefaultDevice);
                    return;
                }
            }

            this._deviceList.SelectedIndex = i;

            if (i >= 0 && i < this._deviceList.Count)
            {
                AppSettings.Instance.SetDefaultDevice(this._room.RegistrationNumber,
                        ((DeviceItem)this._deviceList[i]).Device);

                this._room.DefaultDevice = ((DeviceItem)this._deviceList[i]).Device;
            }

            if (this.IndexSelected != null)
            {
                this.IndexSelected(i);
            }
        }

        public void Disable(bool disable)
        {
            this._contextMenu.Enabled = !disable;

            // Disabling affects only items whose CodeSet is null (an empty string doesn't count).
            // Passing false enables every item and the menu again.
            foreach (DeviceItem item in this._deviceList)
            {
                item.IsDisabled = disable && (item.Device.CodeSet == null);
            }
        }

        /// <summary>
        /// The context menu is drawn after the base panel so it appears on top; the return value
        /// comes from the base draw alone.
        /// </summary>
        public override bool Draw(int deltaMs)
        {
            bool draw = base.Draw(deltaMs);

            if (this._contextMenu.Visible)
            {
                base.Draw(deltaMs, this._contextMenu);
            }

            return draw;
        }

        /// <summary>
        /// Returns the first item holding the same device reference; a null device gives null
        /// without searching.
        /// </summary>
        public DeviceItem GetDeviceItem(Device device)
        {
            if (device != null)
            {
                return
                    this._deviceList.Where(t => ((DeviceItem)t).Device == device).FirstOrDefault() as
                    DeviceItem;
            }

            return null;
        }

        /// <summary>
        /// Passes pointer moves to the open menu so it can follow the pointer while an item is
        /// being dragged.
        /// </summary>
        public override void HandleMove(int x, int y)
        {
            base.HandleMove(x, y);

            if (this._contextMenu.Visible)
            {
                this._contextMenu.HandleMove(x, y);
            }
        }

        /// <summary>
        /// Removes the item from the strip only; the _devices array stays as it was.
        /// </summary>
        public void RemoveItem(int index)
        {
            this._deviceList.Remove(index);
        }

        /// <summary>
        /// Acts only when the current selected item is not Enabled. It then selects the first
        /// enabled item through the full selection path, including the default-device save and the
        /// UCE switch.
        /// </summary>
        public void SelectValidDevice()
        {
            if ((this._selectedItem != null) && !this._selectedItem.Enabled)
            {
                for (int i = 0; i < this._deviceList.Count; i++)
                {
                    if ((this._deviceList[i] is DeviceItem) && ((DeviceItem)this._deviceList[i]).Enabled)
                    {
                        this._deviceList.SelectedIndex = i;
                        this.OnDeviceListIndexSelected(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the strip. _devices gets a copy ordered by Order; OrderBy keeps the input order
        /// when Order values are equal.
        /// </summary>
        public void SetDevices(Device[] devices)
        {
            this._deviceList.Clear();
            bool realDevices = false;
            if (devices != null)
            {
                this._devices = devices.OrderBy(f => f.Order).ToArray();
                foreach (Device device in this._devices)
                {
                    this._deviceList.Add(new DeviceItem(this._theme, device));
                    if (!string.IsNullOrEmpty(device.CodeSet))
                    {
                        realDevices = true;
                    }
                }

                // When every device has Order 0, as happens with unsorted devices, SortDevices
                // gives them an order. An empty array also passes this check.
                if (devices.All(f => f.Order == 0))
                {
                    this.SortDevices();
                }

                this._deviceList.SelectedIndex = -1;
            }

            // The power button appears only if some device has a non-empty CodeSet; a null array
            // hides it and leaves _devices unchanged.
            this._powerInputButton.Visible = realDevices;
        }

        /// <summary>
        /// Fills the strip with temporary devices, one for each theme icon of the given type, and
        /// does not update _devices. The first icon is the default. ElementAt(0) throws when the
        /// type has no icons.
        /// </summary>
        public void SetDeviceType(string deviceType, bool setDefaultIconSelection)
        {
            this._deviceType = deviceType;

            this._deviceList.Clear();
            NevoTheme.Icons defaultIcon = this._theme.GetDeviceImageResource(deviceType).ElementAt(0);
            Device defaultDevice = null;
            foreach (NevoTheme.Icons iconKey in this._theme.GetDeviceImageResource(deviceType))
            {
                Device device = new Device()
                {
                    DeviceType = deviceType,
                    CodeSet = deviceType + "????",
                    Icon = iconKey.ToString()
                };
                this._deviceList.Add(new DeviceItem(this._theme, device));
                // Turns the stored icon name back into the enum so it can be compared with the
                // default icon.
                var deviceIcon = (NevoTheme.Icons)Enum.Parse(typeof(NevoTheme.Icons), device.Icon);
                if (deviceIcon == defaultIcon)
                {
                    defaultDevice = device;
                }
            }

            if (setDefaultIconSelection && (defaultDevice != null))
            {
                this.SetSelectionToDevice(defaultDevice);
            }
        }

        /// <summary>
        /// Goes through the ChangeSelection path, so only the selected mark moves and the strip
        /// isn't rebuilt.
        /// </summary>
        public virtual void SetSelectionToDevice(Device device)
        {
            this.OnRoomDeviceChanged(Configuration.ChangeType.ChangeSelection, device);
        }

        /// <summary>
        /// When nothing is selected, it falls back to the index of the room's default device, which
        /// needs a room to be set; if that device is absent, -1 is passed.
        /// </summary>
        public void EnsureSelectedDeviceVisible()
        {
            int selectedIndex = SelectedIndex;
            if (selectedIndex < 0)
            {
                selectedIndex = this.FindDeviceIndex(this._room.DefaultDevice);
            }

            this._deviceList.EnsureItemIsVisible(selectedIndex);
        }

        #region Explicit Interface Implementations for IView

        /// <summary>
        /// Each explicit IView member forwards to the Panel member of the same name.
        /// </summary>
        int IView.CenterX
        {
            get { return this.CenterX; }
        }

        int IView.CenterY
        {
            get { return this.CenterY; }
        }

        Panel IView.Parent
        {
            get { return this.Parent; }
        }

        Object IView.Tag
        {
            get { return this.Tag; }
            set { this.Tag = value; }
        }

        bool IView.Contains(int x, int y)
        {
            return base.Contains(x, y);
        }

        #endregion
    }
}
