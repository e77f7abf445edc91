/*
 * Remembers the device registration number in the guide settings when handled and writes it back
 * on OnBack, so going back undoes a device choice made in between.
 */
using FENTETRO.Nevo.Flow.Abstract;

namespace FENTETRO.Nevo.Flow.Implementation.ProgramGuideSetupFlow.States
{
	public class SelectControlDeviceState: IState
	{
		#region IState implementation

		public void Handle (IContext context)
		{
			var ctx = context as ProgramGuideSetupContext;
			previousDeviceRegistrationNumber = ctx.ChannelGuideSettings.DeviceRegistrationNumber;
		}

		public void OnBack (IContext context, IState fromState)
		{
			var ctx = context as ProgramGuideSetupContext;
			ctx.ChannelGuideSettings.DeviceRegistrationNumber = previousDeviceRegistrationNumber;
		}

		#endregion

		/// <summary>
		/// Starts at 0, so an OnBack before any Handle writes 0.
		/// </summary>
		int previousDeviceRegistrationNumber;
	}
}
