/*
 * Common base for discovered devices, holding a host and a MAC address that are set once at
 * construction and not validated.
 */
namespace FENTETRO.NevoSmart.Tools.IpDiscovery.Abstract
{
    public abstract class IpDeviceBase
    {
        protected IpDeviceBase(string host, string macAddress)
        {
            Host = host;
            MacAddress = macAddress;
        }
        public string Host { get; private set; }
        public string MacAddress { get; private set; }
    }
}
