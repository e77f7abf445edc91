/*
 * Declares the DiscoveryFinished callback, which carries whether any device was found, the
 * predictive discovery result, the device list, and whether every tracking post succeeded.
 */
using System.Collections.Generic;
using FENTETRO.NevoSmart.Tools.IpDiscovery.Abstract;

namespace FENTETRO.NevoSmart.Tools.IpDiscovery
{
    public class Delegates
    {
        public delegate void IpDiscoveryFinishedEventHandler(object sender, bool found, bool restCallResult, List<IpDeviceBase> devices, bool trackResult);
    }
}
