/*
 * Copies the icon, label and name held in the context onto the context's room when ProcessRequest
 * runs, with no states involved.
 */
using FENTETRO.NevoCommon.Interfaces;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Flow.Abstract;

namespace FENTETRO.Nevo.Flow.Implementation.RoomFlow.Edit
{
	public class EditRoomController: Controller<RoomContext>
	{
		public EditRoomController (ISetup setup, IControl control, IDeviceManager devmgr, Location location, User user, Room room, Configuration config)
			:base(setup, control, devmgr, location, user, room, config)
		{
		}

		#region Methods

		/// <summary>
		/// Built without an action manager, unlike the shortcut and guide flows.
		/// </summary>
		protected override RoomContext CreateContext (ISetup setup, IControl control, IDeviceManager devmgr, Location location, User user, Room room, Configuration config)
		{
			return new RoomContext (setup, control, devmgr, location, user, room, config);
		}

		public override void Init ()
		{
		}

		public override void ProcessRequest ()
		{
			// Nothing is validated, so null or empty values in the context overwrite the room's
			// current ones.
			Context.Room.Icon = Context.Icon;
			Context.Room.Label = Context.Label;
			Context.Room.Name = Context.Name;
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
