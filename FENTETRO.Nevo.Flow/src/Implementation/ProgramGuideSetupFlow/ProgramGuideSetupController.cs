/*
 * Runs the program guide setup flow. The flow starts in InitialState, each ProcessRequest calls
 * the context's Handle, and the states move on in the order InitialState, SelectProviderState,
 * CustomizeChannelLineUpState and SelectControlDeviceState; the last of these sets no next state.
 * Reload and Rollback are passed straight to the context.
 */
using FENTETRO.NevoCommon.Interfaces;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Flow.Abstract;
using FENTETRO.Nevo.Flow.Implementation.ProgramGuideSetupFlow.States;

namespace FENTETRO.Nevo.Flow.Implementation.ProgramGuideSetupFlow
{
	public class ProgramGuideSetupController: Controller<ProgramGuideSetupContext>
	{
		public ProgramGuideSetupController (ISetup setup, IControl control, IDeviceManager devmgr, FENTETRO.NevoCommon.Interfaces.IActionManager actionMgr, Location location, User user, Room room, Configuration config)
			:base(setup, control, devmgr, actionMgr, location, user, room, config)
		{
			// The flow starts at InitialState as soon as the controller exists.
			this._context.SetState (new InitialState ());
		}

		#region Methods

		protected override ProgramGuideSetupContext CreateContext (ISetup setup, IControl control, IDeviceManager devmgr, Location location, User user, Room room, Configuration config)
		{
			// Even without an action manager, the context still takes the room's guide settings
			// when a room is given.
			return new ProgramGuideSetupContext(setup, control, devmgr, location, user, room, config);
		}

		protected override ProgramGuideSetupContext CreateContext (ISetup setup, IControl control, IDeviceManager devmgr, FENTETRO.NevoCommon.Interfaces.IActionManager actionMgr, Location location, User user, Room room, Configuration config)
		{
			return new ProgramGuideSetupContext(setup, control, devmgr, actionMgr, location, user, room, config);
		}

		public override void Init ()
		{
			this._context.Init ();
			// Only the flow is rewound; the context's guide settings are left in place.
			this._context.SetState (new InitialState ());
		}

		public override void ProcessRequest ()
		{
			_context.Handle ();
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
