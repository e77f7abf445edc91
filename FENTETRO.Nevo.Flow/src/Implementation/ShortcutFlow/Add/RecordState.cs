/*
 * Stops the running recording into the context's CurrentShortcut and sets LandingState, which runs
 * on the next request.
 */
using FENTETRO.Nevo.Flow.Abstract;
using FENTETRO.Nevo.Config;

namespace FENTETRO.Nevo.Flow.Implementation.ShortcutFlow.Add
{
	public class RecordState: IState
	{
		#region IState implementation

		public void Handle (IContext context)
		{
			ShortcutContext ctx = context as ShortcutContext;
			MasterControl.Instance.StopShortcutRecording(ctx.CurrentShortcut);
			context.SetState (new LandingState());
		}

		public void OnBack (IContext context, IState fromState)
		{
		}

		#endregion
	}
}
