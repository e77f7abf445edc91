/*
 * Tests codesets found by model number. RetrieveCodes looks up models matching ctx.ModelSearch,
 * locally and then online, and feeds the top-scoring codesets to the inherited test loop. When
 * nothing matches, it hands over to a smart or plain code-test state. When the search text is
 * empty, it finishes with the current code, offers subtypes after earlier failures, or rolls back.
 */
using System;
using System.Linq;
using FENTETRO.Nevo.Flow.Abstract;
using FENTETRO.NevoCommon.DataType;
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Add
{
    public class ModelNumberSearchState : CodeTestStateBasic
    {
        #region Fields (2)

        /// <summary>
        /// Codes are kept when their score is within this many points of the reference score; at 0,
        /// only models tied with the first result survive.
        /// </summary>
        public const int MATCH_PERCENT_RANGE = 0;
        /// <summary>
        /// Minimum match score passed to both model lookups.
        /// </summary>
        public const int MATCH_THRESHOLD = 80;

        #endregion Fields

        #region Methods (2)

        // Protected Methods (1) 

        protected override bool RetrieveCodes(DeviceContext ctx)
        {
            ctx.OnWait(true);

            Debug.DebugWriteLine(String.Format("Model search: {0}, current code: {1}", ctx.ModelSearch, ctx.Codeset));

            if (!string.IsNullOrEmpty(ctx.ModelSearch))
            {
                ctx.Models = ctx.Setup.GetModels(ctx.TypeLetter, ctx.Brand, ctx.ModelSearch, MATCH_THRESHOLD);
                Debug.DebugWriteLine(String.Format("GetModels({0}, {1}, {2}), found: {3}",
                        ctx.TypeLetter, ctx.Brand, ctx.ModelSearch, ctx.Models == null ? 0 : ctx.Models.Count));
                if (ctx.Models == null || ctx.Models.Count <= 0)
                {
                    ctx.Models = ctx.Setup.GetOnlineModels(ctx.TypeLetter, ctx.Brand, ctx.ModelSearch, MATCH_THRESHOLD);
                    Debug.DebugWriteLine(String.Format("GetOnlineModels({0}, {1}, {2}), found: {3}",
                        ctx.TypeLetter, ctx.Brand, ctx.ModelSearch, ctx.Models == null ? 0 : ctx.Models.Count));
                }
                ctx.OnWait(false);
                if (ctx.Models != null && ctx.Models.Count > 0)
                {
                    // Models[0]'s score is the reference, e.g. 92 with range 0 keeps models
                    // scoring 92 or more.
                    int maxMatch = ctx.Models[0].MatchedValue;
                    int lowestMatch = maxMatch - MATCH_PERCENT_RANGE;
                    if (lowestMatch < 0)
                    {
                        lowestMatch = 0;
                    }
                    _codes = ctx.Models.Where(t => t.MatchedValue >= lowestMatch).Select(t => t.Codeset).ToArray();
                }
                else
                {
                    // After an earlier failed test run the setup map is dropped, which forces the
                    // plain CodeTestState.
                    if (ctx.CodeTestFailedCount > 0)
                    {
                        ctx.SetupMap = null;
                    }
                    ctx.SetState(ctx.SetupMap != null ? (IState)new CodeTestStateSmart() : new CodeTestState());
                    ctx.Handle();
                }
            }
            else
            {
                Debug.DebugWriteLine(String.Format("Model search canceled. Current code: {0}, failed: {1} times",
                    ctx.Codeset, ctx.CodeTestFailedCount));
                // An empty search with a code already chosen accepts that code; _codes is cleared
                // first.
                if (!string.IsNullOrEmpty(ctx.Codeset))
                {
                    _codes = null;
                    CreateDevice(ctx);
                    ctx.SetState(new CodeTestCompleteState());
                    ctx.OnWait(false);
                    ctx.OnCodeSetupComplete();
                }
                else
                {
                    // With no code chosen, after a failed run the subtypes are loaded once and
                    // type choice is offered again; otherwise the flow is rolled back.
                    if (ctx.CodeTestFailedCount > 0)
                    {
                        if (ctx.Subtypes == null || ctx.Subtypes.Count == 0)
                        {
                            ctx.Subtypes = ctx.Setup.GetSubDeviceTypes();
                        }
                        ctx.SetState(new DeviceTypeChoiceState());
                        ctx.OnWait(false);
                        ctx.OnSubtypesRetrieved();
                    }
                    else
                    {
                        ctx.OnWait(false);
                        ctx.Rollback();
                    }
                }
            }

            // Returns true on every path.
            return true;
        }

        // Public Methods (1) 

        public override void OnBack(IContext context, IState fromState)
        {
            DeviceContext ctx = (DeviceContext)context;

            // Back from model search always returns to top-brand choice.
            ctx.SetState(new TopBrandChoiceState());
            ctx.OnTopBrandsRetrieved();
        }

        #endregion Methods
    }
}
