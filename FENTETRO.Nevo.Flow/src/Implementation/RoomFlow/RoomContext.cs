/*
 * Context used by the add, edit and delete room controllers; it takes no action manager, adds no
 * fields, and its Init resets nothing.
 */
using FENTETRO.Nevo.Flow.Abstract;
using FENTETRO.Nevo.Config;

namespace FENTETRO.Nevo.Flow.Implementation.RoomFlow
{
	public class RoomContext: Context
	{
		public RoomContext (FENTETRO.NevoCommon.Interfaces.ISetup setup, FENTETRO.NevoCommon.Interfaces.IControl control, FENTETRO.NevoCommon.Interfaces.IDeviceManager devmgr, Location location, User user, Room room, Configuration config)
			:base (setup, control, devmgr, location, user, room, config)
		{

		}

		#region Methods

		public override void Init ()
		{
		}

		#endregion
	}
}
