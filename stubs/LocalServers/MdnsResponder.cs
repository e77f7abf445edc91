// Stand-in of the same device's mDNS (DNS-SD) announcement: advertises one service instance, named as
// the device in its description file, at 127.0.0.1 on the loopback interface, with Makaretu.Dns.Multicast
// answering the queries.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Xml.Linq;
using Makaretu.Dns;

namespace LocalServers
{
    public class MdnsResponder : ILocalServer
    {
        private readonly string _instanceName;
        private readonly string _serviceType;
        private readonly int _port;
        private IDisposable _mdns, _discovery;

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
            // Only the loopback interface: Makaretu's own list leaves it out.
            var mdns = new MulticastService(nics => NetworkInterface.GetAllNetworkInterfaces().Where(n => n.GetIPProperties().UnicastAddresses.Any(u => u.Address.Equals(IPAddress.Loopback))));
            mdns.UseIpv6 = false;
            var discovery = new ServiceDiscovery(mdns);
            discovery.Advertise(new ServiceProfile(_instanceName, _serviceType, (ushort)_port, new[] { IPAddress.Loopback }));
            mdns.Start();
            _mdns = mdns;
            _discovery = discovery;
        }

        public void Dispose()
        {
            if (_discovery != null)
                _discovery.Dispose();
            if (_mdns != null)
                _mdns.Dispose();
        }
    }
}
