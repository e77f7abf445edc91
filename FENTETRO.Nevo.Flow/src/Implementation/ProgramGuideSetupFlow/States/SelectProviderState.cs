/*
 * Second step of the guide setup flow: Handle only moves on to CustomizeChannelLineUpState, and
 * OnBack does nothing.
 */
using FENTETRO.Nevo.Flow.Abstract;

namespace FENTETRO.Nevo.Flow.Implementation.ProgramGuideSetupFlow.States
{
	public class SelectProviderState: IState
	{
		#region IState implementation

		public void Handle (IContext context)
		{
			var ctx = context as ProgramGuideSetupContext;
			ctx.SetState (new CustomizeChannelLineUpState());
		}

		public void OnBack (IContext context, IState fromState)
		{
		}

		#endregion
	}
}
