/*
 * Runs the device type step of the add-device flow. With a type letter set, it loads detailed or
 * plain top brands, sorts them, moves the context to the brand choice state and raises the brands
 * event. Without a letter, it loads subtypes if none are held and stays in this state. The wait
 * indicator is cleared before either event. On an exception it is also cleared, and the exception
 * is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using FENTETRO.Nevo.Flow.Abstract;
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.Diagnostic;
namespace FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Add
{
    public class DeviceTypeChoiceState: IState
    {
        #region Methods (2)

        // Public Methods (2) 

        public void Handle(IContext context)
        {
            // Chosen type letter fetches brands for the brand step; without one, subtypes are
            // loaded and this state repeats.
            DeviceContext ctx = (DeviceContext)context;            
            try
            {
                ctx.OnWait(true);
                if (!string.IsNullOrEmpty(ctx.TypeLetter))
                {
                    ctx.Name = ctx.TypeName; // used for device id in keypad, should match type name
                    Debug.DebugWriteLine(String.Format("Retrieve Top brands for: {0}, detailed: {1}, region: {2}",
                        ctx.TypeLetter, ctx.IsTypeDetailed, ctx.Setup.DatabaseRegionCode));
                    // IsTypeDetailed picks which brand lookup is used; both take the same type
                    // letter.
                    string[] brands = ctx.IsTypeDetailed ? ctx.Setup.GetDetailedTopBrands(ctx.TypeLetter) : ctx.Setup.GetTopBrands(ctx.TypeLetter);
                    ctx.TopBrands.Clear();
                    ctx.TopBrands.AddRange(brands);
                    // Brands are sorted alphabetically, discarding the service's order.
                    ctx.TopBrands.Sort();
                    ctx.SetState(new TopBrandChoiceState());
                    ctx.OnWait(false);
                    ctx.OnTopBrandsRetrieved();
                }
                else
                {
                    if (ctx.Subtypes == null || ctx.Subtypes.Count == 0)
                    {
                        ctx.Subtypes = ctx.Setup.GetSubDeviceTypes();
                    }
                    // A fresh instance of this state is set, so the next Handle runs this choice
                    // again once a type letter is picked.
                    ctx.SetState(new DeviceTypeChoiceState());
                    ctx.OnWait(false);
                    ctx.OnSubtypesRetrieved();
                }
            }
            catch (Exception e)
            {
                ctx.OnWait(false);
                NevoCommon.Diagnostic.Debug.WriteLine(e.ToString());
                throw;
            }
        }


        /// <summary>
        /// Going back only re-raises the types event and leaves the current state unchanged.
        /// </summary>
        public void OnBack(IContext context, IState fromState)
        {
            ((DeviceContext)context).OnTypesRetrieved();
        }
        #endregion Methods
    }
}
