/*
 * A controller type for the edit flow that adds no members of its own. Every request, reload,
 * rollback and reset runs through the inherited add-flow methods, so any change to
 * AddDeviceController changes edit behaviour as well.
 */
using Device = FENTETRO.Nevo.Config.Device;
using ISetup = FENTETRO.NevoCommon.Interfaces.ISetup;
using IDeviceManager = FENTETRO.NevoCommon.Interfaces.IDeviceManager;
using IControl = FENTETRO.NevoCommon.Interfaces.IControl;
using Location = FENTETRO.Nevo.Config.Location;
using User = FENTETRO.Nevo.Config.User;
using Room = FENTETRO.Nevo.Config.Room;
using Configuration = FENTETRO.Nevo.Config.Configuration;
using ServiceResult = FENTETRO.NevoCommon.ServiceResult;
using Blaster = FENTETRO.Nevo.Config.Blaster;
using BlasterManager = FENTETRO.Services.BlasterManager;
using BlasterBinary = FENTETRO.Nevo.Config.BlasterBinary;
using FENTETRO.Nevo.Flow.Abstract;

namespace FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Edit
{
    /// <summary>
    /// Editing reuses the whole add flow. Only the class differs, so the state machine and context
    /// come from AddDeviceController.
    /// </summary>
    public class EditDeviceController : FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Add.AddDeviceController
    {
        /// <summary>
        /// Passes every argument unchanged to the base constructor, which leaves the context in the
        /// add flow's InitialState.
        /// </summary>
        public EditDeviceController(ISetup setup, IControl control, IDeviceManager devmgr, FENTETRO.NevoCommon.Interfaces.IActionManager actionMgr, Location location, User user, Room room, Configuration config) :
                base(setup, control, devmgr, actionMgr, location, user, room, config)
        {
            
        }
    }
}
