/*
 * First step of the guide setup flow: Handle moves straight to SelectProviderState without
 * touching any settings, and OnBack does nothing.
 */
using FENTETRO.Nevo.Flow.Abstract;

namespace FENTETRO.Nevo.Flow.Implementation.ProgramGuideSetupFlow.States
{
	public class InitialState: IState
	{
		#region IState implementation

		public void Handle (IContext context)
		{
			var ctx = context as ProgramGuideSetupContext;
			ctx.SetState (new SelectProviderState());
		}

		public void OnBack (IContext context, IState fromState)
		{
		}

		#endregion
	}
}
