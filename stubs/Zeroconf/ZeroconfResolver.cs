// Replacement of the Zeroconf library's ZeroconfResolver: only the calls DeviceLocator makes (browse the
// service types on the network, then resolve the hosts offering one). The queries go out on a socket of
// its own; the mDNS messages are Makaretu.Dns's.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Makaretu.Dns;

namespace Zeroconf
{
    public static class ZeroconfResolver
    {
        /// <summary>
        /// Setting: the address of the network interface the queries go out on and the answers come in
        /// on. Loopback unless set, so a query reaches only this machine.
        /// </summary>
        public static IPAddress InterfaceAddress { get; set; } = IPAddress.Loopback;

        // DNS-SD service type enumeration (RFC 6763 section 9).
        private const string ServicesName = "_services._dns-sd._udp.local";
        private static readonly IPEndPoint Group = new IPEndPoint(IPAddress.Parse("224.0.0.251"), 5353);
        private static readonly TimeSpan ResolveTime = TimeSpan.FromSeconds(2);

        /// <summary>
        /// Asks for the service types on the network and collects the answers for scanTime. Keyed by
        /// service type; the elements are the addresses of the hosts that named it.
        /// </summary>
        public static async Task<ILookup<string, string>> BrowseDomainsAsync(TimeSpan scanTime)
        {
            var answers = await QueryAsync(ServicesName, scanTime);
            return answers.SelectMany(a => a.Message.Answers.OfType<PTRRecord>()
                                            .Where(r => r.Name == ServicesName)
                                            .Select(r => new { Service = r.DomainName.ToString(), Host = a.RemoteEndPoint.Address.ToString() }))
                          .Distinct()
                          .ToLookup(f => f.Service, f => f.Host);
        }

        /// <summary>
        /// Asks for the instances of one service type and gives one host per address, with the services
        /// found there (by instance name).
        /// </summary>
        public static async Task<IReadOnlyList<ZeroconfHost>> ResolveAsync(string protocol)
        {
            var answers = await QueryAsync(protocol, ResolveTime);
            var hosts = new List<ZeroconfHost>();
            foreach (var answer in answers)
            {
                var records = answer.Message.Answers.Concat(answer.Message.AdditionalRecords).ToList();
                foreach (var ptr in records.OfType<PTRRecord>().Where(r => r.Name == protocol))
                {
                    var instance = ptr.DomainName;
                    var srv = records.OfType<SRVRecord>().FirstOrDefault(r => r.Name == instance);
                    // The host's address from its A record, else the address the answer came from.
                    var address = srv == null ? null : records.OfType<AddressRecord>()
                        .Where(r => r.Name == srv.Target && r.Address.AddressFamily == InterfaceAddress.AddressFamily)
                        .Select(r => r.Address).FirstOrDefault();
                    var ip = (address ?? answer.RemoteEndPoint.Address).ToString();
                    var host = hosts.FirstOrDefault(h => h.IPAddress == ip);
                    if (host == null)
                    {
                        host = new ZeroconfHost(instance.Labels[0], ip);
                        hosts.Add(host);
                    }
                    host.Add(new Service(protocol, srv == null ? 0 : srv.Port), string.Join(".", instance.Labels));
                }
            }
            return hosts;
        }

        /// <summary>
        /// Sends one PTR query to the mDNS group on the interface of InterfaceAddress, from a port of its own
        /// (a one-shot query, answered to that port), and gathers the answers that arrive within the wait.
        /// </summary>
        private static async Task<List<MessageEventArgs>> QueryAsync(string name, TimeSpan wait)
        {
            var answers = new List<MessageEventArgs>();
            // The socket is this one's own: Makaretu's MulticastService opens none unless an interface other
            // than loopback is up (Mono reports loopback's state as unknown).
            using (var udp = new UdpClient(new IPEndPoint(InterfaceAddress, 0)))
            {
                udp.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, InterfaceAddress.GetAddressBytes());
                var query = new Message();
                query.Questions.Add(new Question { Name = name, Class = DnsClass.IN, Type = DnsType.PTR });
                var bytes = query.ToByteArray();
                await udp.SendAsync(bytes, bytes.Length, Group);
                var end = DateTime.UtcNow + wait;
                while (DateTime.UtcNow < end)
                {
                    var receive = udp.ReceiveAsync();
                    if (await Task.WhenAny(receive, Task.Delay(end - DateTime.UtcNow)) != receive)
                        break;
                    var answer = new Message();
                    answer.Read(receive.Result.Buffer, 0, receive.Result.Buffer.Length);
                    answers.Add(new MessageEventArgs { Message = answer, RemoteEndPoint = receive.Result.RemoteEndPoint });
                }
            }
            return answers;
        }
    }

    /// <summary>A host that answered: its name, its address and its services keyed by instance name.</summary>
    public class ZeroconfHost
    {
        private readonly Dictionary<string, Service> _services = new Dictionary<string, Service>();
        public ZeroconfHost(string displayName, string ipAddress)
        {
            DisplayName = displayName;
            IPAddress = ipAddress;
        }
        public string DisplayName { get; private set; }
        public string IPAddress { get; private set; }
        public IReadOnlyDictionary<string, Service> Services { get { return _services; } }
        internal void Add(Service service, string key) { _services[key] = service; }
    }

    /// <summary>One service of a host: its type and port.</summary>
    public class Service
    {
        public Service(string name, int port)
        {
            Name = name;
            Port = port;
        }
        public string Name { get; private set; }
        public int Port { get; private set; }
    }
}
