/*
 * Builds the shortcut's EndState from Target. With Target set to OfDevice and TargetDevice 12,
 * TargetDeviceRN becomes 12; a null TargetDevice or any other target leaves it unset.
 */
using FENTETRO.Nevo.Flow.Abstract;
using FENTETRO.Nevo.Config;

namespace FENTETRO.Nevo.Flow.Implementation.ShortcutFlow.Add
{
	public class LandingState: SkipableState
	{
		#region Implementation of abstract methods

		protected override void HandleState (ShortcutContext ctx)
		{
			var end = new EndState();
			end.Target = ctx.Target;
			if (ctx.Target == EndStateType.OfDevice)
			{
				if (ctx.TargetDevice != null)
				{
					end.TargetDeviceRN = ((int)ctx.TargetDevice);
				}
			}
			
			ctx.CurrentShortcut.EndState = end;
			// CustomizeState runs on the next request, not this one.
			ctx.SetState (new CustomizeState());
		}

		#endregion
	}
}
