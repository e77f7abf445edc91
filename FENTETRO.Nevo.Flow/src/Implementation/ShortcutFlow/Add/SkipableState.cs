/*
 * Base for the optional shortcut steps: when SkipCustomization is set, it jumps straight to
 * FinishState and runs it; otherwise the subclass's HandleState does the step.
 */
using FENTETRO.Nevo.Flow.Abstract;

namespace FENTETRO.Nevo.Flow.Implementation.ShortcutFlow.Add
{
	public abstract class SkipableState: IState
	{
		#region IState implementation

		public void Handle (IContext context)
		{
			ShortcutContext ctx = (ShortcutContext)context;
			if (!ctx.SkipCustomization)
			{
				HandleState(ctx);
			}
			else
			{
				ctx.SetState (new FinishState());
				ctx.Handle ();
			}
		}

		public void OnBack (IContext context, IState fromState)
		{
		}

		#endregion

		protected abstract void HandleState(ShortcutContext ctx);
	}
}
