// Tests of IP discovery (008_FENTETRONevoSmartToolsIpDiscover) against the LocalServers stand-ins, started
// in-process: the SSDP and mDNS responders advertise one device on the loopback interface, QuickSetLite
// signs the app in and identifies what it found, and the Event Hub sink checks each report's signature.
// The discovery runs (15 s of mDNS, then 15 s of SSDP each) start together once, for all the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FENTETRO.NevoSmart.Tools.IpDiscovery;
using FENTETRO.NevoSmart.Tools.IpDiscovery.Abstract;
using FENTETRO.NevoSmart.Tools.IpDiscovery.API;
using FENTETRO.NevoSmart.Tools.IpDiscovery.Entities;
using FENTETRO.NevoSmart.Tools.IpDiscovery.Interfaces;
using LocalServers;
using NevoSmart.Android.Utils;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NevoSmart.Tests
{
    public class DiscoveryTests : IClassFixture<DiscoveryTests.Servers>
    {
        private const string DeviceName = "Living Room TV";
        private readonly Servers _servers;

        public DiscoveryTests(Servers servers)
        {
            _servers = servers;
        }

        [Fact]
        public async Task FindsTheAdvertisedDeviceBySsdp()
        {
            var run = await Finished(_servers.AppRun);
            Assert.True(run.Found);
            // Another LocalServers run on this machine advertises the same description; either may be kept.
            Assert.Contains(run.Devices.OfType<SsdpDevice>(), d => d.Location.AbsolutePath == "/description.xml" && d.Xml.Contains("<friendlyName>" + DeviceName + "</friendlyName>"));
        }

        [Fact]
        public async Task FindsTheAdvertisedDeviceByMdns()
        {
            var run = await Finished(_servers.AppRun);
            var device = Assert.Single(run.Devices.OfType<MDNSService>(), d => d.Host == DeviceName);
            Assert.Contains("_http._tcp.local", device.Services);
        }

        [Fact]
        public async Task QuickSetLiteIdentifiesWhatWasFound()
        {
            var run = await Finished(_servers.AppRun);
            Assert.True(run.RestCallResult);
            var identified = _servers.QuickSetLite.Identified;
            Assert.Contains(identified, d => (string)d["Signature"] == "SSDP" && (string)d["DefiniteAttributes"]["Name"] == DeviceName && (string)d["DefiniteAttributes"]["Brand"] == "Example Electronics");
            Assert.Contains(identified, d => (string)d["Signature"] == "mDNS" && (string)d["DefiniteAttributes"]["Name"] == DeviceName);
        }

        [Fact]
        public async Task PostsAReportTheEventHubAccepts()
        {
            var run = await Finished(_servers.ReportRun);
            Assert.True(run.TrackResult);
            var reports = _servers.EventHub.Bodies.Select(JObject.Parse).Where(b => ((string)b["CommandOutput"]).Contains(Servers.ReportMac)).ToList();
            Assert.All(reports, r => Assert.Equal("NevoSmart.MACIPCapture", (string)r["CommandName"]));
            var ssdp = reports.Select(r => JObject.Parse((string)r["CommandOutput"])).Single(o => o["ssdp"] != null);
            Assert.Contains(DeviceName, Encoding.UTF8.GetString(Convert.FromBase64String((string)ssdp["ssdp"])));
            Assert.Single(reports, r => ((string)r["CommandOutput"]).Contains("\"mDNSNames\":[{\"name\":\"_http._tcp.local\"}]"));
        }

        [Fact]
        public async Task AReportSignedWithAnotherKeyIsRefused()
        {
            var run = await Finished(_servers.WrongKeyRun);
            Assert.True(run.Found);
            Assert.False(run.TrackResult);
            Assert.DoesNotContain(_servers.EventHub.Bodies, b => b.Contains(Servers.WrongKeyMac));
        }

        [Fact]
        public async Task AFailedSignInPostsNothing()
        {
            await Task.WhenAll(Finished(_servers.AppRun), Finished(_servers.ReportRun), Finished(_servers.WrongKeyRun));
            var refused = _servers.QuickSetLite.SignInsRefused;
            var identified = _servers.QuickSetLite.Identified.Count;
            var searches = _servers.Ssdp.SearchesAnswered;
            var locator = new DeviceLocator("my_nevo", "someone_else", new DeviceOnLan("02:00:00:00:00:04"), new AzureStringToSignHasher());
            var finished = false;
            locator.DiscoveryFinished += (sender, found, restCallResult, devices, trackResult) => finished = true;
            locator.Discover();
            for (int i = 0; i < 100 && _servers.QuickSetLite.SignInsRefused == refused; i++)
                await Task.Delay(100);
            Assert.Equal(refused + 1, _servers.QuickSetLite.SignInsRefused);
            await Task.Delay(2000);
            Assert.False(finished);
            Assert.Equal(searches, _servers.Ssdp.SearchesAnswered);
            Assert.Equal(identified, _servers.QuickSetLite.Identified.Count);
            Assert.DoesNotContain(_servers.EventHub.Bodies, b => b.Contains("02:00:00:00:00:04"));
        }

        private static async Task<Run> Finished(Task<Run> run)
        {
            if (await Task.WhenAny(run, Task.Delay(TimeSpan.FromSeconds(120))) != run)
                throw new TimeoutException("discovery did not finish");
            return await run;
        }

        /// <summary>What DiscoveryFinished reported.</summary>
        public class Run
        {
            public bool Found, RestCallResult, TrackResult;
            public List<IpDeviceBase> Devices;
        }

        /// <summary>
        /// The app's resolver with the ARP entry the device would have on a LAN: a device on loopback has no
        /// ARP entry, so without one no MAC is found and no report is posted.
        /// </summary>
        public class DeviceOnLan : IpToMacResolver
        {
            private readonly string _mac;
            public DeviceOnLan(string mac) { _mac = mac; }
            protected override Dictionary<string, string> GetArpTable()
            {
                var table = base.GetArpTable();
                table["127.0.0.1"] = _mac;
                return table;
            }
        }

        /// <summary>Signs as the app does, but with a key the Event Hub does not know.</summary>
        public class OtherKeyHasher : IAzureStringToSignHasher
        {
            public byte[] GetHash(string key, string stringToSign)
            {
                return new HMACSHA256(Encoding.UTF8.GetBytes("another key")).ComputeHash(Encoding.UTF8.GetBytes(stringToSign));
            }
        }

        /// <summary>
        /// The stand-ins on free ports, the app's settings pointed at them, and three discovery runs started
        /// together: as the app creates the locator, with the device's ARP entry, and with a wrong key.
        /// </summary>
        public class Servers : IDisposable
        {
            public const string ReportMac = "02:00:00:00:00:02", WrongKeyMac = "02:00:00:00:00:03";
            public readonly QuickSetLiteServer QuickSetLite = new QuickSetLiteServer(0);
            public readonly EventHubSink EventHub = new EventHubSink(0);
            public readonly SsdpResponder Ssdp = new SsdpResponder(SsdpResponder.DefaultDescriptionFile, 0);
            public readonly MdnsResponder Mdns;
            public readonly Task<Run> AppRun, ReportRun, WrongKeyRun;

            public Servers()
            {
                Mdns = new MdnsResponder(Ssdp.DescriptionFile, Ssdp.Port);
                foreach (var server in new ILocalServer[] { QuickSetLite, EventHub, Ssdp, Mdns })
                    server.Start();
                QCClient.ServiceUrl = QuickSetLite.Address;
                AzureEventHubCredentialsBase.EventHubBaseUrl = EventHub.Address;
                AppRun = Start(new DeviceLocator("my_nevo", "nevosmart", new IpToMacResolver(), new AzureStringToSignHasher()));
                ReportRun = Start(new DeviceLocator("my_nevo", "nevosmart", new DeviceOnLan(ReportMac), new AzureStringToSignHasher()));
                WrongKeyRun = Start(new DeviceLocator("my_nevo", "nevosmart", new DeviceOnLan(WrongKeyMac), new OtherKeyHasher()));
            }

            private static Task<Run> Start(DeviceLocator locator)
            {
                var done = new TaskCompletionSource<Run>();
                locator.DiscoveryFinished += (sender, found, restCallResult, devices, trackResult) =>
                    done.TrySetResult(new Run { Found = found, RestCallResult = restCallResult, Devices = devices, TrackResult = trackResult });
                // Discover is async void: what it throws goes to its context, here the run's result.
                var previous = SynchronizationContext.Current;
                SynchronizationContext.SetSynchronizationContext(new Catching(done));
                try { locator.Discover(); }
                finally { SynchronizationContext.SetSynchronizationContext(previous); }
                return done.Task;
            }

            private class Catching : SynchronizationContext
            {
                private readonly TaskCompletionSource<Run> _done;
                public Catching(TaskCompletionSource<Run> done) { _done = done; }
                public override void Post(SendOrPostCallback d, object state)
                {
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        SetSynchronizationContext(this);
                        try { d(state); }
                        catch (Exception ex) { _done.TrySetException(ex); }
                    });
                }
            }

            public void Dispose()
            {
                foreach (var server in new ILocalServer[] { QuickSetLite, EventHub, Ssdp, Mdns })
                    server.Dispose();
            }
        }
    }
}
