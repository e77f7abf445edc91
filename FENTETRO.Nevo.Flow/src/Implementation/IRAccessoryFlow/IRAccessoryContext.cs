/*
 * Holds the data that the add-accessory states share on top of the common Context services: the
 * accessory being added, its chosen type and a connection flag.
 */
using FENTETRO.Nevo.Flow.Abstract;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Config.HomeControl;


namespace FENTETRO.Nevo.Flow.Implementation.IRAccessoryFlow
{
	public class IRAccessoryContext: Context
	{
		#region Constructors

		public IRAccessoryContext(FENTETRO.NevoCommon.Interfaces.ISetup setup, FENTETRO.NevoCommon.Interfaces.IControl control, FENTETRO.NevoCommon.Interfaces.IDeviceManager devmgr, FENTETRO.NevoCommon.Interfaces.IActionManager actionMgr, Location location, User user, Room room, Configuration config)
			:base(setup, control, devmgr, actionMgr, location, user, room, config)
		{
		}

		#endregion

		#region Properties

		public NevoBase CurrentIRAccessory { get; set; }
		/// <summary>
		/// SelectionState reads this to choose the next state; Unknown leaves the flow where it is.
		/// </summary>
		public IRAccessoryType AccessoryType { get; set;}

		#endregion

		#region Methods

		public override void Init ()
		{
			// Only the accessory and its type are reset; Connected keeps its value.
			CurrentIRAccessory = null;
			AccessoryType = IRAccessoryType.Unknown;
		}

		#endregion

		#region Events

		public event WaitEventHandler Wait;
		public delegate void WaitEventHandler(bool isStart);

		#endregion

		#region Connected
		public bool Connected { get; set; }
		#endregion
	}
}
