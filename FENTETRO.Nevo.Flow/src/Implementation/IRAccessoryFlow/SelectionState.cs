/*
 * Picks the next step from AccessoryType: IR_Blaster and Slingbox switch to FinishState, any other
 * type keeps the current state, and then the context's Handle runs again.
 */
using FENTETRO.Nevo.Flow.Abstract;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Config.HomeControl;

namespace FENTETRO.Nevo.Flow.Implementation.IRAccessoryFlow
{
	public class SelectionState: InitialState
	{
		#region Methods

		protected new void Handle (IContext context)
		{
			IRAccessoryContext ctx = (IRAccessoryContext)context;
			switch (ctx.AccessoryType){
				case IRAccessoryType.IR_Blaster:
					ctx.SetState (new FinishState()); break;
				case IRAccessoryType.Slingbox:
					ctx.SetState (new FinishState());break;
				case IRAccessoryType.iTach:
					break;
			}

			ctx.Handle ();
		}

		#endregion
	}
}
