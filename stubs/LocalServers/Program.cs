// LocalServers: stand-ins of the outside servers NevoSmart reaches. Starts every server below on 127.0.0.1,
// prints each one's name and address, and serves until stopped (Ctrl+C). Add a server: one file, one line.
using System;
using System.Collections.Generic;
using System.Threading;

namespace LocalServers
{
    public static class Program
    {
        /// <summary>
        /// --uce: the UCE set-top box is on the network too (the app then imports its activities).
        /// --device FILE: the SSDP and mDNS device is the one this UPnP description file describes.
        /// </summary>
        public static void Main(string[] args)
        {
            var device = Array.IndexOf(args, "--device");
            var ssdp = new SsdpResponder(device >= 0 ? args[device + 1] : SsdpResponder.DefaultDescriptionFile);
            var servers = new List<ILocalServer>
            {
                new QuickSetLiteServer(),
                new EventHubSink(),
                new QuicksetOnlineServer(),
                new ListingsServer(),
                ssdp,
                new MdnsResponder(ssdp.DescriptionFile, ssdp.Port),
                new IrBridge(),
            };
            if (Array.IndexOf(args, "--uce") >= 0)
                servers.Add(new UceSetTopBox());
            foreach (var server in servers)
            {
                server.Start();
                Console.WriteLine("{0}\t{1}", server.Name, server.Address);
            }
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            foreach (var server in servers)
                server.Dispose();
        }
    }
}
