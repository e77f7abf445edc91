/*
 * Entry state of the add-device flow. It loads the device categories once and moves to
 * DeviceTypeChoiceState. It then either signals that the types are ready or, for a ghosted current
 * device, selects the matching type and continues the flow at once.
 */
using System;
using System.Linq;
using FENTETRO.Nevo.Flow.Abstract;
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.DataType;
using FENTETRO.NevoCommon.Diagnostic;
namespace FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Add
{
    ///<summary>
    ///Initial state of the Add Device flow. Retrieves top level types
    ///</summary>
    public class InitialState: IState
    {
        #region IState Members

        public void Handle( IContext context )
        {
            try
            {
                DeviceContext ctx = (DeviceContext)context;
                ctx.OnWait(true);
                // Categories are fetched only when the context holds none.
                if (ctx.Types == null || ctx.Types.Count == 0)
                {
                    ctx.Types = ctx.Setup.GetDeviceCategories();
                }
                ctx.OnWait(false);

                // The state is switched first so the ctx.Handle call below runs in
                // DeviceTypeChoiceState.
                ctx.SetState(new DeviceTypeChoiceState());

                if (ctx.CurrentDevice != null && ctx.CurrentDevice.IsGhostedDevice) // First of all, it will reinitiate an already added device, so no list of brands should be called
                {
                    foreach (NevoDeviceType type in ctx.Types)
                    {
                        // The first type whose letter string contains the device type wins; with
                        // no match, the type fields keep their earlier values.
                        if (type.DeviceLetter.Contains(ctx.CurrentDevice.DeviceType))
                        {
                            ctx.IsTypeDetailed = false;
                            ctx.TypeLetter = type.DeviceLetter;
                            ctx.TypeName = type.DeviceName;
                            break;
                        }
                    }
                    ctx.Handle();
                }
                else
                {
                    ctx.OnTypesRetrieved();
                }
            }
            catch (Exception e)
            {
                NevoCommon.Diagnostic.Debug.WriteLine(e.ToString());
                throw;
            }
        }
        public void OnBack( IContext context, IState prevState )
        {
            ((DeviceContext)context).OnTypesRetrieved();
        }

        #endregion
    }
}
