// Replacement of the Rssdp library's SsdpDeviceLocator: sends one SSDP search (M-SEARCH over UDP to the
// multicast group) and reads the replies that come back within the wait.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Rssdp
{
    public class SsdpDeviceLocator
    {
        /// <summary>Setting: the SSDP multicast group and port the search is sent to.</summary>
        public static IPEndPoint MulticastEndPoint { get; set; } = new IPEndPoint(IPAddress.Parse("239.255.255.250"), 1900);
        /// <summary>
        /// Setting: the address of the network interface the search goes out on and the replies come in on.
        /// Loopback unless set, so a search reaches only this machine.
        /// </summary>
        public static IPAddress InterfaceAddress { get; set; } = IPAddress.Loopback;

        /// <summary>
        /// Searches for all devices (ST ssdp:all) and gives one entry per USN that replied with a location.
        /// </summary>
        public async Task<IEnumerable<DiscoveredSsdpDevice>> SearchAsync(TimeSpan searchWaitTime)
        {
            var devices = new List<DiscoveredSsdpDevice>();
            var group = MulticastEndPoint;
            using (var udp = new UdpClient(new IPEndPoint(InterfaceAddress, 0)))
            {
                udp.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, InterfaceAddress.GetAddressBytes());
                // Devices wait up to MX seconds before they reply; keep it within the wait.
                var mx = Math.Max(1, Math.Min(5, (int)searchWaitTime.TotalSeconds));
                var search = Encoding.ASCII.GetBytes(string.Format("M-SEARCH * HTTP/1.1\r\nHOST: {0}:{1}\r\nMAN: \"ssdp:discover\"\r\nMX: {2}\r\nST: ssdp:all\r\n\r\n", group.Address, group.Port, mx));
                await udp.SendAsync(search, search.Length, group);
                var end = DateTime.UtcNow + searchWaitTime;
                while (DateTime.UtcNow < end)
                {
                    var receive = udp.ReceiveAsync();
                    if (await Task.WhenAny(receive, Task.Delay(end - DateTime.UtcNow)) != receive)
                        break;
                    var device = ReadReply(Encoding.UTF8.GetString(receive.Result.Buffer));
                    if (device != null && !devices.Any(d => d.Usn == device.Usn))
                        devices.Add(device);
                }
            }
            return devices;
        }

        /// <summary>A search reply is an HTTP 200 response over UDP; anything else gives null.</summary>
        private static DiscoveredSsdpDevice ReadReply(string reply)
        {
            var lines = reply.Split(new[] { "\r\n" }, StringSplitOptions.None);
            if (!lines[0].StartsWith("HTTP/1.1 200", StringComparison.OrdinalIgnoreCase))
                return null;
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var line in lines.Skip(1))
            {
                var colon = line.IndexOf(':');
                if (colon > 0)
                    headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            string location, usn;
            Uri uri;
            if (!headers.TryGetValue("LOCATION", out location) || !Uri.TryCreate(location, UriKind.Absolute, out uri))
                return null;
            headers.TryGetValue("USN", out usn);
            return new DiscoveredSsdpDevice { DescriptionLocation = uri, Usn = usn ?? location };
        }
    }
}
