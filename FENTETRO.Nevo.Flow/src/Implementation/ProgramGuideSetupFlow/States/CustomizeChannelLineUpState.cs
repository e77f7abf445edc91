/*
 * Third step of the guide setup flow: Handle only moves the context on to
 * SelectControlDeviceState, and OnBack does nothing.
 */
using FENTETRO.Nevo.Flow.Abstract;

namespace FENTETRO.Nevo.Flow.Implementation.ProgramGuideSetupFlow.States
{
	public class CustomizeChannelLineUpState: IState
	{
		#region IState implementation

		public void Handle (IContext context)
		{
			var ctx = context as ProgramGuideSetupContext;
			ctx.SetState (new SelectControlDeviceState ());
		}

		public void OnBack (IContext context, IState fromState)
		{
		}

		#endregion
	}
}
