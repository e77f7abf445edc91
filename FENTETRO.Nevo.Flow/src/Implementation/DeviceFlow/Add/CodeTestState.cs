/*
 * Supplies the brand's codesets for a plain code test. It reads them from local setup data and
 * uses the online list only when the local one is null or empty. Going back reuses or refetches
 * the codes and starts testing again, or returns to top-brand choice if none exist.
 */
using System.Linq;
using Device = FENTETRO.Nevo.Config.Device;
using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;
using IContext = FENTETRO.Nevo.Flow.Abstract.IContext;
using IState = FENTETRO.Nevo.Flow.Abstract.IState;
using DeviceFlow = FENTETRO.Nevo.Flow.Abstract;

namespace FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Add
{
    public class CodeTestState : CodeTestStateBasic
    {
        #region Helper Methods

        protected override bool RetrieveCodes(DeviceContext ctx)
        {
            ctx.OnWait(true);
            Debug.DebugWriteLine(string.Format("GetCodesetsByBrand({0}, {1})", ctx.TypeLetter, ctx.Brand));
            // The online lookup happens only when the local result is null or empty. The two lists
            // are never merged.
            _codes = ctx.Setup.GetCodesetsByBrand(ctx.TypeLetter, ctx.Brand);
            Debug.DebugWriteLine("Got codesets from local: " + (_codes == null ? "0" : _codes.Length.ToString()));
            if (_codes == null || _codes.Length == 0)
            {
                _codes = ctx.Setup.GetOnlineCodesetsByBrand(ctx.TypeLetter, ctx.Brand);
                Debug.DebugWriteLine("Got codesets from online: " + (_codes == null ? "0" : _codes.Length.ToString()));
            }
            ctx.OnWait(false);
            return true;
        }

        #endregion

        #region Global Methods

        public override void OnBack(IContext context, IState fromState)
        {
            var ctx = (DeviceContext)context;
            // Codes are fetched again only if none are held. If the fetch still yields nothing,
            // the flow drops back to top-brand choice.
            if (!HasCodes)
                RetrieveCodes(ctx);
            if (HasCodes)
            {
                Initialize(ctx);
            }
            else
            {
                ctx.SetState(new TopBrandChoiceState());
                ctx.OnTopBrandsRetrieved();
            }
        }
        #endregion
    }
}
