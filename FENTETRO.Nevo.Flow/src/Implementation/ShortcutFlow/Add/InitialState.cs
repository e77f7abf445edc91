using FENTETRO.Nevo.Flow.Abstract;
using FENTETRO.Nevo.Config;

namespace FENTETRO.Nevo.Flow.Implementation.ShortcutFlow.Add
{
	/// <summary>
	/// Entry step of the add-shortcut flow.
	/// </summary>
	public class InitialState: IState
	{
		#region IState implementation

		public void Handle (IContext context)
		{
			// A recording that is already running is kept rather than restarted, so keys already
			// captured are not lost.
			if (!MasterControl.Instance.IsShortcutRecordingInProgress){
				MasterControl.Instance.StartShortcutRecording();
			}

			// Moves to the next step without handling it. The next request stops the recording.
			context.SetState(new RecordState());
		}


		/// <summary>
		/// Called when context receives back command.
		/// </summary>
		/// <param name="context">current context</param>
		/// <param name="fromState">State initiated the call, NULL if the state is the context's current state</param>
		public void OnBack (IContext context, IState fromState)
		{
		}


		#endregion
	}
}
