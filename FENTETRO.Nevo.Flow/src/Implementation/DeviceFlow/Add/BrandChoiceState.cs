/*
 * Routes the add-device flow once a brand may have been chosen: with a brand set, it goes to the
 * setup-map test when a setup map is loaded and to the plain code test otherwise. Without a brand
 * it falls back to top-brand choice, and it runs the chosen state at once.
 */
using System;
using FENTETRO.Nevo.Flow.Abstract;
using DeviceFlow = FENTETRO.Nevo.Flow.Implementation.DeviceFlow;

namespace FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Add
{
    public class BrandChoiceState : IState
    {
        #region Global Methods
        public void Handle(IContext context)
        {
            try
            {
                var ctx = (DeviceContext) context;
                if (!string.IsNullOrEmpty(ctx.Brand))
                {
                    ctx.SetState(ctx.SetupMap != null ? new CodeTestStateSmart() : (IState)new CodeTestState());
                }
                else
                    ctx.SetState(new TopBrandChoiceState());
                ctx.Handle();

            }
            catch (Exception ex)
            {
                FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(ex.ToString());
                throw;
            }
        }

        public void OnBack(IContext context, IState fromState)
        {
            var ctx = (DeviceContext) context;
            // Going back raises BrandsRetrieved, and that call then refreshes PrimaryMnemonic from
            // TypeLetter.
            ctx.OnBrandsRetrieved();
        }
        #endregion
    }
}
