using Android.OS;

namespace FENTETRO.Services.Blaster
{
    /// <summary>
    /// Local binder handed to the setup service with StartPortalDiscovery. The service calls it
    /// once when the Portal search is over, with a status (0 = done) and the names it found;
    /// PortalDiscovery waits for that call. It arrives on the service's thread.
    /// </summary>
    public class PortalDiscoveryCallback : Binder, IInterface
    {
        public const string DESCRIPTOR = "com.fentetro.control.IPortalDiscoveryCallback";

        /// <summary>
        /// The platform's interface-query code, answered with DESCRIPTOR.
        /// </summary>
        private const int INTERFACE_TRANSACTION = 1598968902;

        public const int TRANSACTION_discoveryIsCompleted = 1;

        public delegate void DiscoveryCompleted(int status, string[] blasters);
        public event DiscoveryCompleted DiscoveryIsCompleted;

        protected override bool OnTransact(int code, Parcel data, Parcel reply, int flags)
        {
            switch (code)
            {
                case TRANSACTION_discoveryIsCompleted:
                    {
                        // Arguments in the order the service writes them: status, then the names.
                        data.EnforceInterface(DESCRIPTOR);
                        int status = data.ReadInt();
                        string[] blasters = data.CreateStringArray();
                        OnDiscoveryIsCompleted(status, blasters);
                        if (reply != null)
                        {
                            reply.WriteNoException();
                        }
                        return true;
                    }
                case INTERFACE_TRANSACTION:
                    {
                        reply.WriteString(DESCRIPTOR);
                        return true;
                    }
            }
            return base.OnTransact(code, data, reply, flags);
        }

        public IBinder AsBinder()
        {
            return this;
        }

        private void OnDiscoveryIsCompleted(int status, string[] blasters)
        {
            // With no subscriber the result is dropped.
            var handler = DiscoveryIsCompleted;
            if (handler != null)
            {
                handler(status, blasters);
            }
        }
    }
}
