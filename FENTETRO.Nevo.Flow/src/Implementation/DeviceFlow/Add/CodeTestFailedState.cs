/*
 * Offers more codesets after the brand's codes have failed. It fetches the online codesets for the
 * type and brand and drops the ones already in _testedCount. When none remain, it marks itself
 * handled and sends the flow to model number search. Going back after at least one failure returns
 * to brand choice.
 */
using System.Linq;
using Device = FENTETRO.Nevo.Config.Device;
using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;
using IContext = FENTETRO.Nevo.Flow.Abstract.IContext;
using IState = FENTETRO.Nevo.Flow.Abstract.IState;
using DeviceFlow = FENTETRO.Nevo.Flow.Abstract;

namespace FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Add
{
    public class CodeTestFailedState : CodeTestStateBasic
    {
        #region Helper Methods

        protected override bool RetrieveCodes(DeviceContext ctx)
        {
            ctx.OnWait(true);
            _codes = ctx.Setup.GetOnlineCodesetsByBrand(ctx.TypeLetter, ctx.Brand);
            if (_codes != null && _codes.Length > 0)
            {
                // now exclude already tested codesets
                _codes = _codes.Where(t => !_testedCount.ContainsKey(t)).ToArray();
            }
            // Null, empty or fully filtered lists all lead to model number search. _isHandled is
            // set so the state is not processed any further.
            if (_codes == null || _codes.Length == 0)
            {
                Debug.WriteLine("Found no additional online codes to test, going to Model search");
                _isHandled = true;
                ctx.SetState(new ModelNumberSearchState());
                ctx.OnWait(false);
                ctx.OnNoCodesWorked();
            }
            else
            {
                ctx.OnWait(false);
                Debug.DebugWriteLine(string.Format("Found {0} additional online codes to test", _codes.Length));
            }
            return true;
        }
        #endregion

        #region Global Methods
        public override void OnBack(IContext context, IState fromState)
        {
            var ctx = (DeviceContext)context;
            // A failure count above zero means at least one test round failed. Subtypes are
            // reloaded only if missing, before brand choice is shown again.
            if (ctx.CodeTestFailedCount > 0)
            {
                ctx.OnWait(true);
                if (ctx.Subtypes == null || ctx.Subtypes.Count == 0) ctx.Subtypes = ctx.Setup.GetSubDeviceTypes();
                ctx.SetState(new BrandChoiceState());
                ctx.OnWait(false);
                ctx.OnTopBrandsRetrieved();
            }
            else
                base.OnBack(context, fromState);
        }
        #endregion

    }
}
