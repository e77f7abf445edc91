/*
 * Applies the context's label and icon to the shortcut, optimizes it if asked, then switches to
 * FinishState and runs it in the same request.
 */
using FENTETRO.Nevo.Flow.Abstract;
using FENTETRO.Nevo.Config;

namespace FENTETRO.Nevo.Flow.Implementation.ShortcutFlow.Add
{
	public class CustomizeState: SkipableState
	{
		#region Implementation of abstract methods

		protected override void HandleState (ShortcutContext ctx)
		{
			ctx.CurrentShortcut.Label = ctx.Label;
			ctx.CurrentShortcut.Icon = ctx.Icon;

			if (ctx.Optimize)
			{
				MasterControl.Instance.OptimizeSortcut(ctx.CurrentShortcut);
				ctx.CurrentShortcut.Optimized = true;
			}

			ctx.SetState(new FinishState());
			ctx.Handle ();
		}

		#endregion
	}
}
