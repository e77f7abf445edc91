/*
 * Deletes CurrentDevice from the configuration. When no remaining blaster binary uses the same
 * variant and codeset, it also removes that codeset from the blaster. It always ends by moving to
 * DeleteDeviceCompleteState and raising DeleteDeviceComplete.
 */
using Device = FENTETRO.Nevo.Config.Device;
using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;
using Blaster = FENTETRO.Nevo.Config.Blaster;
using FENTETRO.Nevo.Flow.Abstract;
using System;
using BlasterManager = FENTETRO.Services.BlasterManager;
using BlasterBinary = FENTETRO.Nevo.Config.BlasterBinary;

namespace FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Delete
{
    public class InitialState : IState
    {
        public void Handle(IContext context)
        {
            try
            {
                var ctx = (DeviceContext) context;
                // A null CurrentDevice skips the deletion but still completes the flow.
                Debug.DebugWriteLine("Deleting device: " + ctx.CurrentDevice);
                if (ctx.CurrentDevice != null)
                {
                    // NEVO-2128: need to check if we can remove codeset from Blaster
                    // remember the blaster object for this device
                    Blaster blaster = ctx.CurrentDevice.GetBlaster();
                    // Blaster cleanup only happens when the configuration reports the delete
                    // succeeded.
                    if (ctx.Config.DeleteItem(ctx.CurrentDevice))
                    {
                        // remember the codeset
                        string codeset = ctx.CurrentDevice.CodeSet;
                        // get all blaster binaries
                        BlasterBinary[] blasterBinaries = ctx.Config.AllBlasterBinaries;
                        // and we need to have blaster object
                        // and codeset
                        // and all binaries
                        if (blaster != null && !string.IsNullOrEmpty(codeset) && blasterBinaries != null)
                        {
                            // Only a binary matching both the blaster variant and the codeset
                            // counts as a reference. For example, the same codeset under another
                            // variant does not keep it.
                            bool referenceExists = false;
                            foreach (BlasterBinary blasterBinary in blasterBinaries)
                            {
                                // if referenced anywhere else, then break
                                if (blasterBinary != null && blasterBinary.Variant == blaster.Variant && blasterBinary.Codeset == codeset)
                                {
                                    referenceExists = true;
                                    break;
                                }
                            }
                            if (!referenceExists)
                            {
                                // otherwise remove it from Blaster
                                Debug.WriteLine("----------- No more reference on code: " + codeset + "! Remove it from Blaster!!!!");
                                // Removal goes through the shared BlasterManager instance, not
                                // through the context.
                                BlasterManager.Singleton.RemoveCodeset(codeset);
                            }
                        }
                    }
                }
                // Reached whether or not anything was deleted.
                ctx.SetState(new DeleteDeviceCompleteState());
                ctx.OnDeleteDeviceComplete();
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
                // Errors are logged and rethrown, so no completion event is raised.
                throw;
            }
        }

        public void OnBack(IContext context, IState fromState)
        {
        }
    }
}
