using FENTETRO.Nevo.Flow.Abstract;

namespace FENTETRO.Nevo.Flow.Implementation.IRAccessoryFlow
{
	/// <summary>
	/// Base state for the accessory flow. FinishState and SelectionState derive from it.
	/// </summary>
	public class InitialState: IState
	{	
		#region Implementation of abstract members

		/// <summary>
		/// Only moves to selection. Nothing is shown or done until the next request.
		/// </summary>
		public virtual void Handle (IContext context)
		{
			context.SetState (new SelectionState());
		}

		/// <summary>
		/// Called when context receives back command.
		/// </summary>
		/// <param name="context">current context</param>
		/// <param name="fromState">State initiated the call, NULL if the state is the context's current state</param>
		public virtual void OnBack (IContext context, IState fromState)
		{
			((IRAccessoryContext)context).SetState(new SelectionState());
		}

		#endregion
	}
}
