/*
 * Finishes a device setup by copying the user's naming and theme choices from the context onto
 * CurrentDevice. It then resets the failure counter, moves to FinalState and raises Finish. Going
 * back re-raises CodeSetupComplete.
 */
using DeviceFlow = FENTETRO.Nevo.Flow.Implementation.DeviceFlow;
using IContext = FENTETRO.Nevo.Flow.Abstract.IContext;
using IState = FENTETRO.Nevo.Flow.Abstract.IState;
using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;
using System;

namespace FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Add
{
    public class CodeTestCompleteState : IState
    {
        #region Global Methods
        public void Handle(IContext context)
        {
            try
            {
                var ctx = (DeviceFlow.DeviceContext) context;
                ctx.OnWait(true);
                // Events are suppressed while the fields are set, so listeners get one FireUpdate
                // for the whole change.
                ctx.CurrentDevice.SuppressEvents = true;
                // Name and Label are only overwritten when non-empty. Icon and the three theme or
                // shape ids are always copied, even when empty.
                if (!string.IsNullOrEmpty(ctx.Name))
                    ctx.CurrentDevice.Name = ctx.Name;
                if (!string.IsNullOrEmpty(ctx.Label))
                    ctx.CurrentDevice.Label = ctx.Label;
                ctx.CurrentDevice.Icon = ctx.Icon;
                ctx.CurrentDevice.ButtonThemeID = ctx.ButtonThemeId;
                ctx.CurrentDevice.RemoteThemeID = ctx.MiniRemoteThemeId;
                ctx.CurrentDevice.RemoteShapeID = ctx.MiniRemoteShapeId;
                ctx.CurrentDevice.SuppressEvents = false;
                ctx.CurrentDevice.FireUpdate();
                
                Debug.DebugWriteLine(string.Format("Set device label: {0}, name: {1}, icon: {2}", ctx.CurrentDevice.Label, ctx.CurrentDevice.Name, ctx.CurrentDevice.Icon));
                // Resets the counter that CodeTestFailedState.OnBack checks to decide whether
                // going back returns to brand choice.
                ctx.CodeTestFailedCount = 0;
                ctx.SetState(new FinalState());
                ctx.OnWait(false);
                ctx.OnFinish();
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
                throw;
            }
        }

        public void OnBack(IContext context, IState fromState)
        {
            var ctx = (DeviceFlow.DeviceContext) context;
            ctx.OnCodeSetupComplete();
        }
        #endregion
    }
}
