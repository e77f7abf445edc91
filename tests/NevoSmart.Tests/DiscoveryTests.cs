// Tests of IP discovery (FENTETRO.NevoSmart.Tools.IpDiscovery) from the README start: LocalServers advertises
// a device of the test's own by SSDP and mDNS on the loopback interface and gives it a row in the ARP
// table, the app's discovery at its start finds it, QuickSetLite identifies what was found and the Event Hub
// sink takes the reports with the MAC the app's IpToMacResolver read; LocalServers prints each of these.
// The app runs once (15 s of mDNS, then 15 s of SSDP), for all the tests but the last.
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using FENTETRO.NevoSmart.Tools.IpDiscovery;
using FENTETRO.NevoSmart.Tools.IpDiscovery.Abstract;
using FENTETRO.NevoSmart.Tools.IpDiscovery.API;
using LocalServers;
using NevoSmart.Android.Utils;
using Xunit;

namespace NevoSmart.Tests
{
    public class DiscoveryTests : IClassFixture<DiscoveryTests.Discovered>
    {
        private const string DeviceName = "Kitchen Soundbar";
        private readonly Discovered _discovered;

        public DiscoveryTests(Discovered discovered)
        {
            _discovered = discovered;
        }

        [Fact]
        public void QuickSetLiteIdentifiesTheDeviceBySsdp()
        {
            Assert.Matches("QuickSetLite\tidentified device [0-9]+ by SSDP: " + Regex.Escape("{\"Name\":\"" + DeviceName + "\",\"Brand\":\"Acme Audio\",\"Model\":\"SB-300\""), _discovered.Output);
        }

        [Fact]
        public void QuickSetLiteIdentifiesTheDeviceByMdns()
        {
            Assert.Matches("QuickSetLite\tidentified device [0-9]+ by mDNS: " + Regex.Escape("{\"Name\":\"" + DeviceName + "\",\"Services\":[\"_http._tcp.local\"]}"), _discovered.Output);
        }

        [Fact]
        public void TheEventHubAcceptsTheReportsWithTheDevicesMac()
        {
            Assert.Contains("EventHub\taccepted NevoSmart.MACIPCapture of " + DeviceName + ", MAC " + SsdpResponder.Mac, _discovered.Output);
            Assert.Contains("EventHub\taccepted NevoSmart.MACIPCapture of [{\"name\":\"_http._tcp.local\"}], MAC " + SsdpResponder.Mac, _discovered.Output);
        }

        /// <summary>The app signs in as a known user; another user's discovery is run here, in the test's process.</summary>
        [Fact]
        public async Task AFailedSignInPostsNothing()
        {
            var quickSetLite = new QuickSetLiteServer(0);
            var eventHub = new EventHubSink(0);
            var ssdp = new SsdpResponder(SsdpResponder.DefaultDescriptionFile, 0);
            var servers = new ILocalServer[] { quickSetLite, eventHub, ssdp };
            foreach (var server in servers)
                server.Start();
            QCClient.ServiceUrl = quickSetLite.Address;
            AzureEventHubCredentialsBase.EventHubBaseUrl = eventHub.Address;
            var locator = new DeviceLocator("my_nevo", "someone_else", new IpToMacResolver(), new AzureStringToSignHasher());
            var finished = false;
            locator.DiscoveryFinished += (sender, found, restCallResult, devices, trackResult) => finished = true;
            locator.Discover();
            for (int i = 0; i < 100 && quickSetLite.SignInsRefused == 0; i++)
                await Task.Delay(100);
            Assert.Equal(1, quickSetLite.SignInsRefused);
            await Task.Delay(2000);
            Assert.False(finished);
            Assert.Equal(0, ssdp.SearchesAnswered);
            Assert.Empty(quickSetLite.Identified);
            Assert.Empty(eventHub.Bodies);
            foreach (var server in servers)
                server.Dispose();
        }

        /// <summary>LocalServers with the test's device description, and what it printed while the app ran 45 s.</summary>
        public class Discovered : IDisposable
        {
            private readonly string _description = Path.GetTempFileName();
            private readonly AppSession _session;
            public readonly string Output;

            public Discovered()
            {
                File.WriteAllText(_description, "<root xmlns=\"urn:schemas-upnp-org:device-1-0\"><device><deviceType>urn:schemas-upnp-org:device:MediaRenderer:1</deviceType>" +
                    "<friendlyName>" + DeviceName + "</friendlyName><manufacturer>Acme Audio</manufacturer><modelName>SB-300</modelName>" +
                    "<UDN>uuid:6b697463-6865-6e73-6f75-6e6462617231</UDN></device></root>");
                _session = new AppSession("--device \"" + _description + "\"");
                _session.Run("wait 45000");
                Output = _session.ServersOutput;
            }

            public void Dispose()
            {
                _session.Dispose();
                File.Delete(_description);
            }
        }
    }
}
