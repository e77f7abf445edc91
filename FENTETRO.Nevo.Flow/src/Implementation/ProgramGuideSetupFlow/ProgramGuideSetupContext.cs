/*
 * Carries the working data of the guide setup flow: the guide settings taken from the room, plus a
 * channel list, a tuning device and its tuning behavior, all of which start unset.
 */
using FENTETRO.Nevo.Flow.Abstract;
using FENTETRO.NevoCommon.Interfaces;
using FENTETRO.Nevo.Config;
using FENTETRO.Services.EPG.Model;
using System.Collections.Generic;

namespace FENTETRO.Nevo.Flow.Implementation.ProgramGuideSetupFlow
{
	public class ProgramGuideSetupContext: Context
	{
		public ProgramGuideSetupContext (ISetup setup, IControl control, IDeviceManager devmgr, FENTETRO.NevoCommon.Interfaces.IActionManager actionMgr, Location location, User user, Room room, Configuration config)
			:base (setup, control, devmgr, actionMgr, location, user, room, config)
		{
			// Without a room the settings stay null, and states that read ChannelGuideSettings,
			// such as SelectControlDeviceState, would then fail.
			if (room != null){
				ChannelGuideSettings = room.ChannelGuideSettings;
			}
		}

		public ProgramGuideSetupContext (ISetup setup, IControl control, IDeviceManager devmgr, Location location, User user, Room room, Configuration config)
			:base (setup, control, devmgr, location, user, room, config)
		{
			if (room != null){
				ChannelGuideSettings = room.ChannelGuideSettings;
			}
		}

		#region Variables

		public GuideSettings ChannelGuideSettings{ get; set;} 
		public List<TvChannel> Channels {get;set;}
		public Device TuningDevice {get;set;}	
		public TuningBehavior TuningDeviceBehavior{ get; set;}

		#endregion

		/// <summary>
		/// Init resets nothing, so settings taken at construction survive a controller Init.
		/// </summary>
		public override void Init ()
		{
		}
	}
}
