/*
 * Drives the delete-device flow. It builds a DeviceContext without an action manager and starts it
 * at InitialState. It forwards processing, reload and rollback to that context.
 */
using ISetup = FENTETRO.NevoCommon.Interfaces.ISetup;
using IControl = FENTETRO.NevoCommon.Interfaces.IControl;
using IDeviceManager = FENTETRO.NevoCommon.Interfaces.IDeviceManager;
using Location = FENTETRO.Nevo.Config.Location;
using User = FENTETRO.Nevo.Config.User;
using Room = FENTETRO.Nevo.Config.Room;
using Configuration = FENTETRO.Nevo.Config.Configuration;
using Device = FENTETRO.Nevo.Config.Device;
using FENTETRO.Nevo.Flow.Abstract;

namespace FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Delete
{
    public class DeleteDeviceController : Controller<DeviceContext>
    {
        
        public DeleteDeviceController(ISetup setup, IControl control, IDeviceManager devmgr, Location location, User user, Room room, Configuration config) :
            base(setup, control, devmgr, location, user, room, config)
        {
            // A new controller is ready to delete as soon as it is created; Init resets it to the
            // same state.
            _context.SetState(new InitialState());
        }

        protected override DeviceContext CreateContext(ISetup setup, IControl control, IDeviceManager devmgr, Location location, User user, Room room, Configuration config)
        {
            // The action manager argument is passed as null.
            return new DeviceContext(setup, control, devmgr, null, location, user, room, config);
        }

        public override void Init()
        {
            _context.SetState(new InitialState());
        }

        public override void ProcessRequest()
        {
            // Runs the current state. From InitialState this performs the deletion and moves to
            // DeleteDeviceCompleteState.
            _context.Handle();
        }

        public override void Reload()
        {
            _context.Reload();
        }

        public override void Rollback()
        {
            _context.Rollback();
        }
    }
}
