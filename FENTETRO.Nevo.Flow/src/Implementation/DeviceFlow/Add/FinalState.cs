/*
 * Ends the add-device flow. Handling it replaces the context's state with a new InitialState and
 * logs and rethrows any exception; going back does nothing.
 */
using System;
using FENTETRO.Nevo.Flow.Abstract;
using FENTETRO.NevoCommon.Diagnostic;
namespace FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Add
{
    /// <summary>
    /// End of the flow; handling restarts the flow at InitialState.
    /// </summary>
    public class FinalState: IState
    {
        #region IState Members

        public void Handle( IContext context )
        {
            try
            {
                context.SetState( new InitialState() );
            }
            catch (Exception e)
            {
                NevoCommon.Diagnostic.Debug.WriteLine(e.ToString());
                throw;
            }
        }
        /// <summary>
        /// Back is a no-op, so the final state stays current.
        /// </summary>
        public void OnBack( IContext context, IState fromState )
        {
             
        }

        #endregion
    }
}
