/*
 * Ends the delete-device flow; both of its methods do nothing.
 */
using Device = FENTETRO.Nevo.Config.Device;
using IStorable = FENTETRO.Nevo.ObjectStore.IStorable;
using FENTETRO.Nevo.Flow.Abstract;

namespace FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Delete
{
    public class DeleteDeviceCompleteState : IState
    {
        #region Global Methods
        public void Handle(IContext context)
        {
        }

        public void OnBack(IContext context, IState fromState)
        {
        }
        #endregion

    }
}
