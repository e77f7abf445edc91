/*
 * Tracking message that Newtonsoft.Json serializes into the event hub post, with its public
 * properties becoming the JSON fields. CommandOutput is a JSON string built per device type, so it
 * appears in the message as an escaped string value. Both process times are stamped at the moment
 * of serialization.
 */
using Newtonsoft.Json;
using FENTETRO.NevoSmart.Tools.IpDiscovery.Abstract;
using System;
using System.Linq;

namespace FENTETRO.NevoSmart.Tools.IpDiscovery.Entities
{
    internal class MacAddressTrackCommand
    {
        private class MdnsService
        {
            public string name;
            public MdnsService(string name)
            {
                this.name = name;
            }
        }
        private readonly IpDeviceBase _device;
        /// <summary>
        /// Round-trip style with seven fractional digits; K appends Z because the values are
        /// converted to UTC.
        /// </summary>
        private const string DateTimeFormatMask = "yyyy-MM-ddTHH:mm:ss.fffffffK";

        public MacAddressTrackCommand(IpDeviceBase device, string clientIp)
        {
            ClientIP = clientIp;
            _device = device;
        }

        public string Version { get { return "2.0"; } }
        public string CommandName { get { return "NevoSmart.MACIPCapture"; } }
        public string ClientIP { get; private set; }
        public object CommandOutput
        {
            get
            {
                var ssdpString = _device is SsdpDevice ? (_device as SsdpDevice).Base64Str : null;
                if (_device is SsdpDevice)
                {
                    // Example: MAC aa and Base64 QUJD give {"macAddresses":[{
                    // "mac":"aa"}],"ssdp":"QUJD"}.
                    var result = string.Format("{{\"macAddresses\":[{{ \"mac\":\"{0}\"}}],\"ssdp\":\"{1}\"}}", _device.MacAddress, ssdpString);
                    return result;
                }
                // Any device that is not an SSDP device is assumed to be an
                // MDNSService; other types would throw here.
                var services = (_device as MDNSService).Services;
                // Services ["a","b"] serialize to [{"name":"a"},{"name":"b"}].
                var mDNSString = JsonConvert.SerializeObject(services.Select(f => new { name = f }).ToArray());
                return string.Format("{{\"macAddresses\":[{{ \"mac\":\"{0}\"}}],\"mDNSNames\":{1}}}", _device.MacAddress, mDNSString);
            }
        }
        public int ResultCode { get { return 0; } }
        /// <summary>
        /// Both times are read during the same serialization, so they are nearly identical.
        /// </summary>
        public string ProcessStartTime { get { return DateTime.Now.ToUniversalTime().ToString(DateTimeFormatMask); } }
        public string ProcessEndTime { get { return DateTime.Now.ToUniversalTime().ToString(DateTimeFormatMask); } }

    }
}
