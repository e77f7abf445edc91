/*
 * Holds what the add-shortcut states share: the shortcut being built, the optimize and skip flags,
 * and the end-state target with an optional device number.
 */
using FENTETRO.Nevo.Flow.Abstract;
using FENTETRO.Nevo.Config;

namespace FENTETRO.Nevo.Flow.Implementation.ShortcutFlow
{
	public class ShortcutContext: Context
	{
		public ShortcutContext (FENTETRO.NevoCommon.Interfaces.ISetup setup, FENTETRO.NevoCommon.Interfaces.IControl control, FENTETRO.NevoCommon.Interfaces.IDeviceManager devmgr, FENTETRO.NevoCommon.Interfaces.IActionManager actionMgr, Location location, User user, Room room, Configuration config)
			:base (setup, control, devmgr, actionMgr, location, user, room, config)
		{

		}

		#region Variables

		public Shortcut CurrentShortcut {get;set;}
		public bool Optimize {get;set;}
		public bool SkipCustomization {get;set;}
		public EndStateType Target {get;set;}
		/// <summary>
		/// Null means no device, and LandingState then leaves TargetDeviceRN unset.
		/// </summary>
		public int? TargetDevice {get;set;}

		#endregion

		#region Methods

		public override void Init ()
		{
			// Only the shortcut is cleared; the flags and the target keep their values across
			// Init.
			CurrentShortcut = null;
		}

		#endregion
	}
}
