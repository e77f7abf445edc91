// Stand-in of the same device's mDNS (DNS-SD) announcement: advertises one service instance, named as
// the device in its description file, at 127.0.0.1, answering the queries sent to the mDNS group on the
// loopback interface. Makaretu.Dns.Multicast's ServiceDiscovery holds the records and makes the answers;
// the socket is this class's own, since Makaretu's MulticastService opens none unless an interface other
// than loopback is up (Mono reports loopback's state as unknown).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using Makaretu.Dns;

namespace LocalServers
{
    public class MdnsResponder : ILocalServer
    {
        private static readonly IPEndPoint Group = new IPEndPoint(IPAddress.Parse("224.0.0.251"), 5353);
        private readonly string _instanceName;
        private readonly string _serviceType;
        private readonly int _port;
        private MulticastService _mdns;
        private ServiceDiscovery _discovery;
        private UdpClient _udp;

        static MdnsResponder()
        {
            // Makaretu asks for System.Net.IPNetwork 2.1.2, which NuGet no longer serves: load the newer one
            // beside this assembly, as a binding redirect would.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                var name = new AssemblyName(e.Name).Name;
                var path = Path.Combine(Path.GetDirectoryName(new Uri(typeof(MdnsResponder).Assembly.CodeBase).LocalPath), name + ".dll");
                return name == "System.Net.IPNetwork" && File.Exists(path) ? Assembly.LoadFrom(path) : null;
            };
        }

        /// <summary>The device serves serviceType (HTTP by default) at port.</summary>
        public MdnsResponder(string descriptionFile, int port, string serviceType = "_http._tcp")
        {
            _instanceName = XDocument.Load(descriptionFile).Descendants().First(e => e.Name.LocalName == "friendlyName").Value.Trim();
            _serviceType = serviceType;
            _port = port;
        }

        public string Name { get { return "mDNS"; } }
        public string Address { get { return string.Format("{0}.{1}.local at 127.0.0.1:{2}", _instanceName, _serviceType, _port); } }

        public void Start()
        {
            // Makaretu's records and answers, not its sockets: the MulticastService is never started.
            _mdns = new MulticastService();
            _discovery = new ServiceDiscovery(_mdns);
            _discovery.Advertise(new ServiceProfile(_instanceName, _serviceType, (ushort)_port, new[] { IPAddress.Loopback }));
            _udp = new UdpClient { ExclusiveAddressUse = false };
            _udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _udp.Client.Bind(new IPEndPoint(IPAddress.Any, Group.Port));
            _udp.JoinMulticastGroup(Group.Address, IPAddress.Loopback);
            _udp.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.Loopback.GetAddressBytes());
            Task.Run(Listen);
        }

        public void Dispose()
        {
            if (_udp != null)
                _udp.Close();
            if (_discovery != null)
                _discovery.Dispose();
            if (_mdns != null)
                _mdns.Dispose();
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
                var query = new Message();
                query.Read(received.Buffer, 0, received.Buffer.Length);
                var answer = query.IsQuery ? await _discovery.NameServer.ResolveAsync(query) : null;
                if (answer == null || answer.Status != MessageStatus.NoError)
                    continue;
                var bytes = answer.ToByteArray();
                // To the group, or to the sender of a one-shot query from a port of its own (RFC 6762 section 6.7).
                await _udp.SendAsync(bytes, bytes.Length, received.RemoteEndPoint.Port == Group.Port ? Group : received.RemoteEndPoint);
            }
        }
    }
}
