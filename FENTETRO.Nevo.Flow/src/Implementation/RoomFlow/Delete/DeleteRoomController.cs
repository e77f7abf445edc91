/*
 * On ProcessRequest, removes a room and the devices it holds from the configuration in one call;
 * Init does nothing and no states are used.
 */
using System.Collections.Generic;

using FENTETRO.NevoCommon.Interfaces;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Flow.Abstract;
using FENTETRO.Services;

namespace FENTETRO.Nevo.Flow.Implementation.RoomFlow.Delete
{
	public class DeleteRoomController: Controller<RoomContext>
	{
		public DeleteRoomController (ISetup setup, IControl control, IDeviceManager devmgr, Location location, User user, Room room, Configuration config)
			:base(setup, control, devmgr, location, user, room, config)
		{
		}

		#region Methods

		protected override RoomContext CreateContext (ISetup setup, FENTETRO.NevoCommon.Interfaces.IControl control, FENTETRO.NevoCommon.Interfaces.IDeviceManager devmgr, Location location, User user, Room room, Configuration config)
		{
			// Uses the same RoomContext as the add and edit controllers.
			return new RoomContext (setup, control, devmgr, location, user, room, config);
		}

		public override void Init ()
		{

		}

		public override void ProcessRequest ()
		{
			// Room.Devices must not be null, since AddRange throws on a null collection.
			List<FENTETRO.Nevo.ObjectStore.IStorable> todel = new List<ObjectStore.IStorable> ();

			//add devices
			todel.AddRange(_context.Room.Devices);

			//add room
			todel.Add(_context.Room);

			// The devices come first in the array and the room last, and all of them go to
			// RemoveEntities together.
			_context.Config.RemoveEntities(todel.ToArray());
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
