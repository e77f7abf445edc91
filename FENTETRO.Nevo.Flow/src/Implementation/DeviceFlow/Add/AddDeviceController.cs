/*
 * Wraps a DeviceContext for the add-device flow and hands its work to it: ProcessRequest, Reload
 * and Rollback go straight to the context, whose current state does the processing. The
 * constructor and Init both put the context in InitialState. The two CreateContext overloads
 * differ only in whether an action manager reaches the context.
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

namespace FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Add
{
    /// <summary>
    /// Drives the add flow, starting at Add.InitialState. Init clears the context first, so each
    /// run starts with no device and no codeset.
    /// </summary>
    public class AddDeviceController : Controller<DeviceContext>
    {
        public AddDeviceController(ISetup setup, IControl control, IDeviceManager devmgr, FENTETRO.NevoCommon.Interfaces.IActionManager actionMgr, Location location, User user, Room room, Configuration config) :
                base(setup, control, devmgr, actionMgr, location, user, room, config)
        {
            // A new controller can take a request without calling Init first, because the context
            // already has its starting state.
            _context.SetState(new InitialState());
        }

        protected override DeviceContext CreateContext(ISetup setup, IControl control, IDeviceManager devmgr, Location location, User user, Room room, Configuration config)
        {
            // The action manager is passed as null, so a context made through this overload has
            // none.
            return new DeviceContext(setup, control, devmgr, null, location, user, room, config);
        }
        
        /// <summary>
        /// Overload used when an action manager is available; the other overload passes null for
        /// it.
        /// </summary>
        protected override DeviceContext CreateContext(ISetup setup, IControl control, IDeviceManager devmgr, FENTETRO.NevoCommon.Interfaces.IActionManager actionMgr, Location location, User user, Room room, Configuration config)
        {
            return new DeviceContext(setup, control, devmgr, actionMgr, location, user, room, config);
        }

        public override void Init()
        {
            _context.Init();
            // The state is set after the context's own Init, so the run begins in InitialState
            // whatever the reset leaves behind.
            _context.SetState(new InitialState());
        }

        public override void ProcessRequest()
        {
            // The state the context currently holds handles the request; states move the flow on
            // by calling SetState on the context.
            _context.Handle();
        }

        public override void Reload()
        {
            // Reload and Rollback are forwarded unchanged, since the controller keeps no flow data
            // of its own.
            _context.Reload();
        }

        public override void Rollback()
        {
            _context.Rollback();
        }
    }
}
