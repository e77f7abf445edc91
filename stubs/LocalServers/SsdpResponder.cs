// Stand-in of a UPnP device on the network: answers SSDP searches (M-SEARCH to the multicast group, on
// the loopback interface) for the device its description file describes, and serves that file over HTTP
// at the LOCATION it gives. Started, it gives the device (127.0.0.1, Mac) a row in the machine's ARP
// table as the app reads it (IpToMacResolver.ArpTableFile), as joining a LAN does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace LocalServers
{
    public class SsdpResponder : HttpServer
    {
        public static readonly string DefaultDescriptionFile = Path.Combine(Path.GetDirectoryName(new Uri(typeof(SsdpResponder).Assembly.CodeBase).LocalPath), "Data", "LivingRoomTV.xml");
        private static readonly IPEndPoint Group = new IPEndPoint(IPAddress.Parse("239.255.255.250"), 1900);
        private const string DescriptionPath = "/description.xml";
        public static readonly string ArpTableFile = Path.Combine(Path.GetTempPath(), "arp");
        public const string Mac = "02:4c:53:00:00:01";

        private readonly byte[] _description;
        private readonly string _udn;
        private readonly string _deviceType;
        private UdpClient _udp;

        public SsdpResponder(string descriptionFile, int port = 8703)
            : base("SSDP", port)
        {
            DescriptionFile = descriptionFile;
            _description = File.ReadAllBytes(descriptionFile);
            var device = XDocument.Load(descriptionFile).Descendants().First(e => e.Name.LocalName == "device");
            _udn = device.Elements().First(e => e.Name.LocalName == "UDN").Value.Trim();
            _deviceType = device.Elements().First(e => e.Name.LocalName == "deviceType").Value.Trim();
        }

        public string DescriptionFile { get; private set; }
        public string Location { get { return base.Address + DescriptionPath; } }
        public override string Address { get { return string.Format("{0}:{1} on 127.0.0.1, {2}, MAC {3} in {4}", Group.Address, Group.Port, Location, Mac, ArpTableFile); } }
        /// <summary>How many searches it has answered.</summary>
        public int SearchesAnswered { get; private set; }

        /// <summary>
        /// Start only opens the search listener; a UPnP device also multicasts NOTIFY ssdp:alive
        /// announcements, which this stub never sends, so the device is found only by searching.
        /// </summary>
        public override void Start()
        {
            base.Start();
            _udp = new UdpClient { ExclusiveAddressUse = false };
            _udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _udp.Client.Bind(new IPEndPoint(IPAddress.Any, Group.Port));
            _udp.JoinMulticastGroup(Group.Address, IPAddress.Loopback);
            Task.Run(Listen);
            File.WriteAllText(ArpTableFile, "IP address       HW type     Flags       HW address            Mask     Device\n" +
                "127.0.0.1        0x1         0x2         " + Mac + "     *        lo\n");
        }

        public override void Dispose()
        {
            if (_udp != null)
                _udp.Close();
            base.Dispose();
        }

        protected override void Handle(HttpListenerContext context)
        {
            if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == DescriptionPath)
                Reply(context.Response, 200, "text/xml; charset=\"utf-8\"", _description);
            else
                Reply(context.Response, 404, "text/plain", "not found");
        }

        private async Task Listen()
        {
            while (true)
            {
                UdpReceiveResult received;
                try
                {
                    received = await _udp.ReceiveAsync();
                }
                catch (Exception)
                {
                    return;
                }
                var replies = Answer(Encoding.UTF8.GetString(received.Buffer)).ToList();
                foreach (var reply in replies)
                {
                    var bytes = Encoding.UTF8.GetBytes(reply);
                    // Replies go out at once, whatever the search's MX header asks, whereas a UPnP
                    // device waits a random delay of up to MX seconds before answering.
                    await _udp.SendAsync(bytes, bytes.Length, received.RemoteEndPoint);
                }
                if (replies.Count > 0)
                    SearchesAnswered++;
            }
        }

        /// <summary>
        /// The replies to one datagram: none unless it is a discover search whose ST names this device
        /// (ssdp:all, upnp:rootdevice, its UDN or its device type); ssdp:all gets one reply for each.
        /// </summary>
        private IEnumerable<string> Answer(string message)
        {
            var lines = message.Split(new[] { "\r\n" }, StringSplitOptions.None);
            if (!lines[0].StartsWith("M-SEARCH * HTTP/1.1", StringComparison.OrdinalIgnoreCase))
                yield break;
            var headers = lines.Skip(1).Select(l => l.Split(new[] { ':' }, 2)).Where(h => h.Length == 2)
                .GroupBy(h => h[0].Trim().ToUpperInvariant()).ToDictionary(g => g.Key, g => g.First()[1].Trim());
            string man, st;
            if (!headers.TryGetValue("MAN", out man) || man != "\"ssdp:discover\"" || !headers.TryGetValue("ST", out st))
                yield break;
            // An ssdp:all search gets three replies here; a UPnP device also answers for each
            // embedded device and each service its description lists, and this stub does not.
            var targets = new[] { "upnp:rootdevice", _udn, _deviceType };
            foreach (var target in targets.Where(t => st == "ssdp:all" || st == t))
            {
                var usn = target == _udn ? _udn : _udn + "::" + target;
                yield return string.Format("HTTP/1.1 200 OK\r\nCACHE-CONTROL: max-age=1800\r\nEXT:\r\nLOCATION: {0}\r\nSERVER: LocalServers/1.0 UPnP/1.0\r\nST: {1}\r\nUSN: {2}\r\n\r\n", Location, target, usn);
            }
        }
    }
}
