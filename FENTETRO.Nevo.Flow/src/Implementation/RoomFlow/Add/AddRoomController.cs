/*
 * Creates a room from the context's label and icon when ProcessRequest runs, without going through
 * any states. The new room is placed after every existing room, added to the configuration and
 * made the default room of the default location.
 */
using System;
using System.Linq;
using FENTETRO.NevoCommon.Interfaces;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Flow.Abstract;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Flow.Implementation.RoomFlow.Add
{
	public class AddRoomController: Controller<RoomContext>
	{
		public AddRoomController (ISetup setup, IControl control, IDeviceManager devmgr, Location location, User user, Room room, Configuration config)
			:base (setup, control, devmgr, location, user, room, config)
		{

		}

		#region Methods

		protected override RoomContext CreateContext (ISetup setup, FENTETRO.NevoCommon.Interfaces.IControl control, FENTETRO.NevoCommon.Interfaces.IDeviceManager devmgr, Location location, User user, Room room, Configuration config)
		{
			return new RoomContext (setup, control, devmgr, location, user, room, config);
		}

		public override void Init ()
		{
		}

		public override void ProcessRequest ()
		{
			// Both Name and Label must be non-empty, or nothing happens; Icon is not checked.
			if (!string.IsNullOrEmpty(_context.Name) && !string.IsNullOrEmpty(_context.Label))
			{
				//find max order
				int maxOrder = _context.Config.AllRooms != null && _context.Config.AllRooms.Length > 0 ? _context.Config.AllRooms.Max(t=>t.Order) : 0;
				// With no rooms, maxOrder is 0 and the room gets order 1; with orders 1, 3 and 2,
				// the maximum is 3 and the new room gets order 4.
				Room r = new Room(_context.Location, _context.User, _context.Label, _context.Icon, maxOrder + 1);

				Debug.DebugWriteLine(String.Format("Create room: {0}, {1}/{2}/{3}", r.RegistrationNumber, _context.Name, _context.Label, _context.Icon));
				_context.Config.AddIfNeeded(r);
				_context.Config.DefaultLocation.DefaultRoom = r;
			}
		}

		public override void Reload ()
		{
			_context.Reload ();
		}

		public override void Rollback ()
		{
			_context.Rollback ();
		}

		#endregion
	}
}
