/*
 * Records a shortcut and adds it to the room through a chain of states. InitialState starts
 * recording, RecordState stops it into CurrentShortcut, LandingState sets the end state,
 * CustomizeState applies the label, icon and optimization, and FinishState adds the shortcut to
 * the room. Each ProcessRequest calls the context's Handle once.
 */
using FENTETRO.NevoCommon.Interfaces;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Flow.Abstract;

namespace FENTETRO.Nevo.Flow.Implementation.ShortcutFlow.Add
{
	public class AddShortcutController: Controller<ShortcutContext>
	{
		public AddShortcutController (ISetup setup, IControl control, IDeviceManager devmgr, FENTETRO.NevoCommon.Interfaces.IActionManager actionMgr, Location location, User user, Room room, Configuration config)
			:base (setup, control, devmgr, actionMgr, location, user, room, config)
		{
			// Recording does not start here; it starts on the first ProcessRequest.
			this._context.SetState (new InitialState());
		}

		#region Properties

		public Shortcut CurrentShortcut {
			get{ return Context.CurrentShortcut;}
			// Must be set before RecordState handles a request, because the later states use it
			// directly.
			set{ Context.CurrentShortcut = value;}
		}

		#endregion

		#region Methods

		protected override ShortcutContext CreateContext (ISetup setup, IControl control, IDeviceManager devmgr, Location location, User user, Room room, Configuration config)
		{
			return new ShortcutContext (setup, control, devmgr, null, location, user, room, config);
		}

		protected override ShortcutContext CreateContext (ISetup setup, IControl control, IDeviceManager devmgr, FENTETRO.NevoCommon.Interfaces.IActionManager actionMgr, Location location, User user, Room room, Configuration config)
		{
			return new ShortcutContext (setup, control, devmgr, actionMgr, location, user, room, config);
		}

		public override void Init ()
		{
			_context.Init ();
			this._context.SetState (new InitialState());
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
