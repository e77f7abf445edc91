/*
 * Drives the add-accessory flow through an IRAccessoryContext. The controller starts the context
 * in InitialState, and each ProcessRequest hands the request to the context, whose states then
 * choose the next step from AccessoryType.
 */
using FENTETRO.NevoCommon.Interfaces;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Flow.Abstract;

namespace FENTETRO.Nevo.Flow.Implementation.IRAccessoryFlow
{
	public class AddAccessoryController : Controller<IRAccessoryContext>
	{
		#region Constructors

		public AddAccessoryController (ISetup setup, IControl control, IDeviceManager devmgr, IActionManager actionMgr, Location location, User user, Room room, Configuration config)
			:base(setup, control, devmgr, actionMgr, location, user, room, config)
		{
			// The flow always begins in InitialState, and this call expects the base constructor
			// to have set up _context already.
			this._context.SetState (new InitialState ());
		}

		#endregion

		#region Properties

		public NevoBase CurrentIRAccessory {
			get { return Context.CurrentIRAccessory; }
			// Reads and writes the context directly, so a later Init clears it.
			set { Context.CurrentIRAccessory = value;}
		}

		#endregion

		#region Methods

		protected override IRAccessoryContext CreateContext (ISetup setup, IControl control, IDeviceManager devmgr, Location location, User user, Room room, Configuration config)
		{
			// Without an action manager, the context receives null in its place.
			return new IRAccessoryContext (setup, control, devmgr, null, location, user, room, config);
		}

		protected override IRAccessoryContext CreateContext (ISetup setup, IControl control, IDeviceManager devmgr, IActionManager actionMgr, Location location, User user, Room room, Configuration config)
		{
			return new IRAccessoryContext (setup, control, devmgr, actionMgr, location, user, room, config);
		}

		public override void Init ()
		{
			_context.Init ();
			// The accessory data is cleared first, and then the flow is rewound to its first
			// state.
			this._context.SetState (new InitialState());
		}

		public override void ProcessRequest()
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
