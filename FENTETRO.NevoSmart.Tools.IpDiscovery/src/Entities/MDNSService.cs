/*
 * A device found by mDNS: its display name as Host, its MAC, and the service names it advertises,
 * which QCClient and MacAddressTrackCommand turn into JSON name lists.
 */
using System.Collections.Generic;
using FENTETRO.NevoSmart.Tools.IpDiscovery.Abstract;

namespace FENTETRO.NevoSmart.Tools.IpDiscovery.Entities
{
    public class MDNSService : IpDeviceBase
    {
        public MDNSService(string host, string macAddress, IEnumerable<string> services)
            : base(host, macAddress)
        {
            Services = services;
        }
        public IEnumerable<string> Services { get; private set; }
    }
}
