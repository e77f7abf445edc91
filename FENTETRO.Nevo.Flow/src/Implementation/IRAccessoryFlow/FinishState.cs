/*
 * Last state of the accessory flow; its Handle does nothing, so further requests leave the flow
 * here.
 */
using FENTETRO.Nevo.Flow.Abstract;

namespace FENTETRO.Nevo.Flow.Implementation.IRAccessoryFlow
{
	public class FinishState: InitialState
	{
		#region Implementation of abstract members

		public override void Handle (IContext context)
		{
		}

		public new void OnBack (IContext context, IState fromState)
		{
		}

		#endregion
	}
}
