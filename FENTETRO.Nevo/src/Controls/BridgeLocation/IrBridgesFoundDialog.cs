/*
 * Shows the IR bridges that were found and lets the user give each one a room, set it up later or
 * remove it, and optionally use the built-in IR blaster. CreateBody builds one row per bridge.
 * CreateRow puts associated and then connected bridges first. Each row's RoomAssociationList
 * reports choices back through handlers that find the bridge by MAC address and write Status and
 * AssociattedRoom straight into the shared IrBridgeModel objects. When a row asks to add a room,
 * its bridge is remembered in _selectedBridge, and AddRoom later rebuilds every row so that this
 * bridge starts on the new room. Callers read the results through IrBridges and LocalIRSelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls.Menu;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services;

namespace FENTETRO.Nevo.Controls.BridgeLocation
{
    public class IrBridgesFoundDialog : DialogBox
    {
        private const int BlasterAssociationRowsHeight = 70;

        private const int BlasterCaptionToRoomDropDownLeftOffset = 20;

        private const int BlasterIconCaptionOffset = 5;

        private const int BlastersAssociationTopMargin = 85;

        private const int MinRoomAssociationListHeight = 48;

        /// <summary>
        /// The caller's list is kept as is and returned by IrBridges, so status and room changes
        /// made here show up in the caller's list.
        /// </summary>
        private List<IrBridgeModel> _bridges;

        private Toggle _ckbLocalIR;

        private ListPanel _list;

        private Location _location;

        /// <summary>
        /// Only editable rooms. Every drop-down except a missed bridge's is built from a copy of
        /// this list, so an index into _rooms is used as the drop-down's selected index.
        /// </summary>
        private List<Room> _rooms;

        private List<IRBridgePanel> _rows;

        /// <summary>
        /// The bridge whose drop-down raised the latest event. CreateBody gives this bridge the
        /// room it is passed and then clears the field.
        /// </summary>
        private IrBridgeModel _selectedBridge;

        public IrBridgesFoundDialog(NevoTheme theme, Configuration config, Location location,
            List<IrBridgeModel> blasters) : base(theme, NevoResourceManager.GetString("IrBridgesFoundDialogCaption"),
            string.Empty, theme.CreateIrBridgesPopupButton(NevoResourceManager.GetString("Bt_OK"), true), null, 750, 500)
        {
            // A location with no rooms, or an empty bridge list, throws ArgumentNullException even
            // when the value itself is not null. The layout takes maxima over the rows, so it
            // needs at least one bridge.
            if (location == null || location.Rooms == null || location.Rooms.Length == 0)
                throw new ArgumentNullException("location");
            if (blasters == null || blasters.Count == 0)
                throw new ArgumentNullException("blasters");

            _location = location;
            _rooms = location.Rooms.Where(r => r.IsEditable).ToList();
            _bridges = blasters;
            // Built with no selected room, so each bridge starts from its own room, a room bound
            // to its MAC, or the default room.
            CreateBody(null);

            // The OK button sits at a fixed height and is centered horizontally, as is the title.
            _ok.Y = 380;
            _ok.X = CenterX - _ok.CenterX;
            _title.X = CenterX - _title.CenterX;
            DialogIcon = new Image(theme[NevoTheme.Setup.nevo_connected]);
        }

        public List<IrBridgeModel> IrBridges => _bridges;

        public bool LocalIRSelected
        {
            get
            {
                // False whenever the local IR row was not built, that is, when no local IR blaster
                // exists.
                if ((_ckbLocalIR != null) && _ckbLocalIR.IsPressed)
                {
                    return true;
                }
                return false;
            }
        }

        public event RoomListMenu.RoomDelegate OnRoomEdit;

        private void AddLocalIRRow(int w, int h)
        {
            if (BlasterManager.Singleton.HasLocalIRBlaster)
            {
                var irBridge_panel = new Panel(w, h);
                var val = false;
                var currentRoom = NevoSmart.Instance.CurrentRoom;
                // The checkbox starts checked only when the current room already uses the blaster
                // labeled LOCALIR.
                if (currentRoom != null && currentRoom.Blaster != null && !(string.IsNullOrEmpty(currentRoom.Blaster.Label)) &&(currentRoom.Blaster.Label.CompareTo("LOCALIR") == 0))
                {
                    val = true;
                }

                var text = new Text(_theme.GetFont(14), NevoResourceManager.GetString("UseInternalIRBlaster"));

                var compositeDrawable = new CompositeDrawable(_theme[NevoTheme.Setup.switch_bg_lt],
                    _theme[NevoTheme.Setup.switch_bg_tile],
                    _theme[NevoTheme.Setup.switch_bg_rt]);

                // A transparent toggle as large as the row, added at the row's origin after the
                // checkbox and caption. Its state changes flip the checkbox.
                var holder_texttgl = new Toggle(
                    new Shape(w, h, ShapeType.Rectangle, System.Drawing.Color.Transparent),
                    new Shape(w, h, ShapeType.Rectangle, System.Drawing.Color.Transparent),
                    null, null);

                holder_texttgl.StateChanged += texttgl_StateChanged;

                compositeDrawable.Width = w;
                compositeDrawable.Height = _theme[NevoTheme.Setup.switch_bg_lt].Height;
                irBridge_panel.Add(0, 0, compositeDrawable);

                _ckbLocalIR = _theme.CreateCheckboxToggle(null);
                _ckbLocalIR.IsPressed = val;
                irBridge_panel.Add(15, 8, _ckbLocalIR);
                irBridge_panel.Add(_ckbLocalIR.Right + 10, 12, text);
                irBridge_panel.Add(0, 0, holder_texttgl);
                _list.Add(irBridge_panel);
                irBridge_panel.CanHandleEvents = true;
            }
        }

        /// <summary>
        /// Inverts the checkbox on every state change of the overlay toggle; the overlay's own
        /// pressed state is not read.
        /// </summary>
        void texttgl_StateChanged(Button sender)
        {
            if (_ckbLocalIR != null)
            {
                _ckbLocalIR.IsPressed = !(_ckbLocalIR.IsPressed);
            }
        }

        private IRBridgePanel CreateBlasterAssociationRow(IrBridgeModel blaster, Room selectedRoom)
        {
            // A missed bridge gets an empty room list and, through the showAddRoomItem flag, no
            // add-room item.
            var rooms = ((blaster.Status == IrBridgeStatus.Missed)
                ? new List<Room>()
                : _rooms).ToArray();
            var image = new Image(_theme[NevoTheme.Setup.bridge]);
            // Bridges whose platform is Portal get the portal icon instead of the bridge icon.
            if (blaster != null && (blaster.BlasterInfo != null && blaster.BlasterInfo.Platform.CompareTo("Portal") == 0))
            {
                image = new Image(_theme[NevoTheme.ImageResource.portal_icon]);
            }

            // The caption is the bridge name followed by its MAC address, 200 wide and not
            // truncated.
            var name = blaster.BlasterInfo.Name + " " + blaster.BlasterInfo.MACAddress;

            var text = new Text(_theme.GetFontFor(NevoTheme.Elements.BlasterCaption), name, 200);
            text.Truncate = false;

            var roomAssociationList = new RoomAssociationList(rooms, _theme, blaster.BlasterInfo.MACAddress,
                blaster.Status != IrBridgeStatus.Missed, 300);
            roomAssociationList.Tag = blaster;
            roomAssociationList.OnSetupLaterClicked += roomAssociationList_OnSetupLaterClicked;
            roomAssociationList.OnRemoveBridgeClicked += roomAssociationList_OnRemoveBridgeClicked;

            // -1 remains the index for SetupLater and Removed bridges, which no case below
            // handles.
            var num = -1;
            // A missing room overrides any earlier status, including Missed and Associated. The
            // bridge becomes SetupLater and its setup-later item is selected.
            if (selectedRoom == null)
            {
                blaster.Status = IrBridgeStatus.SetupLater;
                roomAssociationList.SelectSetupLater();
            }

            switch (blaster.Status)
            {
                case IrBridgeStatus.Connected:
                case IrBridgeStatus.Associated:
                    // A room that is not among the editable rooms gives -1 and clears the
                    // association.
                    num = _rooms.IndexOf(selectedRoom);
                    if (num >= 0)
                    {
                        blaster.AssociattedRoom = selectedRoom;
                    }
                    else
                    {
                        blaster.AssociattedRoom = null;
                    }
                    break;

                // A new bridge becomes Associated as soon as its row is built. The room is not
                // null here, because a null room was turned into SetupLater above.
                case IrBridgeStatus.New:
                    num = _rooms.IndexOf(selectedRoom);
                    blaster.Status = IrBridgeStatus.Associated;
                    blaster.AssociattedRoom = selectedRoom;
                    break;

                case IrBridgeStatus.Missed:
                    // A missed bridge selects the first entry, and its list is raised to
                    // MinRoomAssociationListHeight when it is shorter.
                    num = 0;
                    if (roomAssociationList.Height < MinRoomAssociationListHeight)
                    {
                        roomAssociationList.Height = MinRoomAssociationListHeight;
                    }
                    break;
            }

            roomAssociationList.SelectedIndex = num;
            roomAssociationList.OnRoomEdit += OnAddRoomItemSelected;
            // Both this handler and roomAssociationList_OnRemoveBridgeClicked run on remove; only
            // this one also clears the room.
            roomAssociationList.OnRemoveBridgeClicked += OnRemoveBridgeClicked;
            roomAssociationList.OnIndexSelected += OnRoomAssociationListIndexSelected;
            roomAssociationList.ShowProxy = false;
            // Row width adds the icon, a 5-pixel gap, the caption, a 20-pixel gap and the
            // drop-down, for example 40 + 5 + 200 + 20 + 300 = 565. Height is the drop-down's, and
            // each child is centered vertically on it.
            var iRBridgePanel = new IRBridgePanel(blaster,
                ((image.Width + 5) + text.Width + BlasterCaptionToRoomDropDownLeftOffset + roomAssociationList.Width),
                roomAssociationList.Height);
            iRBridgePanel.Add(0, iRBridgePanel.CenterY - image.CenterY, image);
            iRBridgePanel.Add(image.Width + 5,
                iRBridgePanel.CenterY - text.CenterY, text);
            iRBridgePanel.Add((text.Right + BlasterCaptionToRoomDropDownLeftOffset),
                iRBridgePanel.CenterY - roomAssociationList.CenterY, roomAssociationList);
            iRBridgePanel.RoomList = roomAssociationList;
            return iRBridgePanel;
        }

        /// <summary>
        /// Rebuilds every row from the current bridge states: associated bridges first, then
        /// connected ones, then the rest in list order. selectedRoom, when given, goes to
        /// _selectedBridge.
        /// </summary>
        private void CreateBody(Room selectedRoom)
        {
            if (_list != null)
            {
                _list.Clear();
            }
            // Reset so that LocalIRSelected reads false unless AddLocalIRRow builds a new
            // checkbox.
            _ckbLocalIR = null;
            _rows = new List<IRBridgePanel>();
            // Tracks bridges that already have a row, so that the two CreateRow passes and the
            // loop below add each bridge only once.
            var addedBridges = new List<IrBridgeModel>();
            CreateRow(IrBridgeStatus.Associated, selectedRoom, ref addedBridges);
            CreateRow(IrBridgeStatus.Connected, selectedRoom, ref addedBridges);

            foreach (var blaster in _bridges)
            {
                if (!addedBridges.Contains(blaster))
                {
                    Room room = null;
                    if (_selectedBridge == blaster)
                    {
                        room = selectedRoom;
                    }
                    else if (blaster.AssociattedRoom != null)
                    {
                        room = blaster.AssociattedRoom;
                    }
                    else
                    {
                        room = FindRoomForBlaster(blaster.BlasterInfo.MACAddress);
                    }

                    _rows.Add(CreateBlasterAssociationRow(blaster, room));
                }
            }

            // Centers the list: half the dialog width minus half the widest row.
            var num = (ActualWidth/2) - _rows.Max(f => f.CenterX);
            var val = _rows.Max(f => f.Width) + 30;
            // Item height is the tallest row, but at least 70. The list is two items tall, for
            // example 70 * 2 + 20 = 160.
            var num2 = Math.Max(BlasterAssociationRowsHeight, _rows.Max(f => f.Height));
            var num3 = (num2*2) + BlasterCaptionToRoomDropDownLeftOffset;
            // Top offset of the list when it holds at most two items.
            var num4 = 165;
            _list = new ListPanel(val, num3, Orientation.Vertical)
            {
                ItemSize = new System.Drawing.Size((val - 30), num2)
            };

            // The local IR row, when present, comes before the bridge rows and counts toward the
            // item total checked below.
            AddLocalIRRow((val - 30), num2);
            foreach (var panel in _rows)
            {
                _list.Add(panel);
                panel.CanHandleEvents = true;
            }

            // With more than two items the list moves up to 85 and doubles its height, for example
            // from 160 to 320.
            if (_list.Count > 2)
            {
                num4 = BlastersAssociationTopMargin;
                _list.Height = (num3*2);
            }

            Add(num, num4, _list);
            // Cleared so that the room passed in applies to that bridge only in this rebuild.
            _selectedBridge = null;
        }

        /// <summary>
        /// Adds rows for bridges with the given status, skipping any already in addedBridges. An
        /// exception is written to debug output and ends the pass, keeping the rows added so far;
        /// CreateBody's final loop still adds the bridges that remain.
        /// </summary>
        private void CreateRow(IrBridgeStatus status, Room selectedRoom, ref List<IrBridgeModel> addedBridges)
        {
            try
            {
                var items = _bridges.Where(b => b.Status == status).ToList();
                if (items != null)
                {
                    IrBridgeModel bridge = null;
                    var currentRoom = NevoSmart.Instance.CurrentRoom;
                    // On a build with no selected room, the bridge tied to the current room by
                    // association or by MAC goes first, whatever its status, paired with the
                    // current room.
                    if ((selectedRoom == null) && (currentRoom != null) && (currentRoom.Blaster != null))
                    {
                        bridge =
                            _bridges.Where(
                                    b =>
                                        (b.AssociattedRoom == currentRoom) ||
                                        (b.BlasterInfo.MACAddress == currentRoom.Blaster.MACAddress))
                                .FirstOrDefault();
                        if ((bridge != null) && !addedBridges.Contains(bridge))
                        {
                            _rows.Add(CreateBlasterAssociationRow(bridge, currentRoom));
                            addedBridges.Add(bridge);
                        }
                    }
                    foreach (var bridge2 in items)
                    {
                        Room room = null;
                        if (_selectedBridge == bridge2)
                        {
                            room = selectedRoom;
                        }
                        else if (bridge2.AssociattedRoom != null)
                        {
                            room = bridge2.AssociattedRoom;
                        }
                        else
                        {
                            room = FindRoomForBlaster(bridge2.BlasterInfo.MACAddress);
                        }

                        if (!addedBridges.Contains(bridge2))
                        {
                            _rows.Add(CreateBlasterAssociationRow(bridge2, room));
                            addedBridges.Add(bridge2);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Debug.WriteLine(exception.ToString());
            }
        }

        /// <summary>
        /// Prefers an editable room already bound to this MAC. Otherwise it offers the location's
        /// default room, unless a row built earlier already selects it; then it returns null, which
        /// makes the row SetupLater. For example, with two unbound bridges the first row gets the
        /// default room and the second gets null. On an exception, whatever room was found so far
        /// is returned.
        /// </summary>
        private Room FindRoomForBlaster(string MACAddress)
        {
            Room room = null;
            try
            {
                room = _rooms.Where(r => (r.Blaster != null) && (r.Blaster.MACAddress == MACAddress)).FirstOrDefault();
                if (room == null)
                {
                    room = _location.DefaultRoom;
                    if (_rows.Where(r => r.RoomList.SelectedRoom == room).FirstOrDefault() != null)
                    {
                        room = null;
                    }
                }
            }
            catch (Exception exception)
            {
                Debug.WriteLine(exception.ToString());
            }
            return room;
        }

        /// <summary>
        /// Maps a drop-down back to its bridge by comparing BlasterId with each MAC address. The
        /// first match wins, and null is returned when none matches.
        /// </summary>
        private IrBridgeModel GetSelectedIRBridge(RoomAssociationList roomList)
        {
            if (_bridges != null)
            {
                foreach (var blaster in _bridges)
                {
                    if (blaster.BlasterInfo.MACAddress == roomList.BlasterId)
                    {
                        return blaster;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Remembers which bridge wants a new room before forwarding the request, so that AddRoom's
        /// rebuild gives that bridge the new room. The request is dropped when no bridge matches.
        /// </summary>
        private void OnAddRoomItemSelected(Room target, RoomListMenu sender)
        {
            _selectedBridge = GetSelectedIRBridge(sender as RoomAssociationList);
            if ((_selectedBridge != null) && (OnRoomEdit != null))
            {
                OnRoomEdit(target, sender);
            }
        }

        /// <summary>
        /// Marks the bridge removed and clears its room; its row stays in place here.
        /// </summary>
        private void OnRemoveBridgeClicked(RoomAssociationList sender)
        {
            _selectedBridge = GetSelectedIRBridge(sender);
            if (_selectedBridge != null)
            {
                _selectedBridge.Status = IrBridgeStatus.Removed;
                _selectedBridge.AssociattedRoom = null;
            }
        }

        private void OnRoomAssociationListIndexSelected(RoomAssociationList sender)
        {
            _selectedBridge = GetSelectedIRBridge(sender);
            if (_selectedBridge != null)
            {
                // Status becomes Associated before the index is checked, so it is set even when
                // the room is left unchanged.
                _selectedBridge.Status = IrBridgeStatus.Associated;
                // The bounds check and the selected room check keep extra items such as setup
                // later or remove, whose indices lie past the row's own rooms, from being used as
                // room indices.
                if ((sender.SelectedIndex >= 0) && (sender.SelectedIndex < _rooms.Count) && (sender.SelectedRoom != null))
                {
                    var room = _rooms[sender.SelectedIndex];
                    _selectedBridge.AssociattedRoom = room;
                }
            }
        }

        /// <summary>
        /// Finds the bridge through the row's Tag rather than by MAC.
        /// </summary>
        private void roomAssociationList_OnRemoveBridgeClicked(RoomAssociationList sender)
        {
            (sender.Tag as IrBridgeModel).Status = IrBridgeStatus.Removed;
        }

        /// <summary>
        /// Setup later clears the bridge's room as well as setting its status.
        /// </summary>
        private void roomAssociationList_OnSetupLaterClicked(RoomAssociationList sender)
        {
            _selectedBridge = GetSelectedIRBridge(sender);
            if (_selectedBridge != null)
            {
                _selectedBridge.Status = IrBridgeStatus.SetupLater;
                _selectedBridge.AssociattedRoom = null;
            }
        }

        protected override void _ok_Clicked(Button sender)
        {
            base._ok_Clicked(sender);
        }

        /// <summary>
        /// Adds a room the user created and rebuilds all rows, giving the room to the bridge
        /// recorded by OnAddRoomItemSelected. A null or already listed room throws
        /// ArgumentException. Every drop-down is rebuilt from the enlarged list, so indices stay
        /// aligned with _rooms.
        /// </summary>
        public void AddRoom(Room room)
        {
            if ((room == null) || _rooms.Contains(room))
            {
                throw new ArgumentException("room");
            }
            lock (_rooms)
            {
                _rooms.Add(room);
            }
            CreateBody(room);
        }

        /// <summary>
        /// A row for one bridge. RoomList lets FindRoomForBlaster see which room each built row has
        /// selected.
        /// </summary>
        private class IRBridgePanel : Panel
        {
            public IrBridgeModel Blaster;
            public RoomAssociationList RoomList;

            public IRBridgePanel(IrBridgeModel blaster, int width, int height) : base(width, height)
            {
                Blaster = blaster;
            }
        }
    }
}
