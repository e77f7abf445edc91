/*
 * Runs one discovery pass: it authenticates, browses mDNS, then searches SSDP, repeating the
 * search once if nothing has been found yet. It sends all devices to the predictive discovery
 * service, posts each device with a known MAC to the event hub, and raises DiscoveryFinished. Both
 * discovery methods append to _discoveredDevices, which is replaced after the event so a later
 * pass starts empty. MAC addresses come from the injected resolver, whose DnsService also supplies
 * the local IP for tracking.
 */
using Rssdp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using FENTETRO.NevoSmart.Tools.IpDiscovery.Abstract;
using FENTETRO.NevoSmart.Tools.IpDiscovery.API;
using FENTETRO.NevoSmart.Tools.IpDiscovery.API.Credentials;
using FENTETRO.NevoSmart.Tools.IpDiscovery.Entities;
using FENTETRO.NevoSmart.Tools.IpDiscovery.Interfaces;
using Zeroconf;

namespace FENTETRO.NevoSmart.Tools.IpDiscovery
{
    public class DeviceLocator
    {
        /// <summary>
        /// The event receives this exact list instance before the field is replaced.
        /// </summary>
        private List<IpDeviceBase> _discoveredDevices = new List<IpDeviceBase>();
        private readonly SsdpDeviceLocator _locator;
        /// <summary>
        /// Seconds each mDNS browse and each SSDP search listens.
        /// </summary>
        private readonly int _scanTime = 15;
        private readonly IpToMacResolverBase _ipToMacResolver;
        private readonly AzureEventHubClient _reportClient;
        private QCClient _qcClient;
        public event Delegates.IpDiscoveryFinishedEventHandler DiscoveryFinished;
        public DeviceLocator(string oemId, string userId, IpToMacResolverBase ipToMacResolver, IAzureStringToSignHasher hasher)
        {
            // Built before the argument checks, so QCClient's own userId and oemId checks throw
            // first.
            _qcClient = new QCClient(userId, oemId);
            _locator = new SsdpDeviceLocator();
            if (ipToMacResolver == null) throw new ArgumentNullException("ipToMacResolver");
            if (hasher == null) throw new ArgumentNullException("hasher");
            _ipToMacResolver = ipToMacResolver;
            _reportClient = new AzureEventHubClient(new MacReportCredentials(hasher), _ipToMacResolver.DnsService);
        }
        /// <summary>
        /// Async void: exceptions outside the mDNS and SSDP try blocks are not observable by the caller, and
        /// results arrive only through DiscoveryFinished. If authentication fails, the event is
        /// never raised.
        /// </summary>
        public async void Discover()
        {
            var authResult = await _qcClient.Authenticate();
            if (authResult)
            {
                // A failed mDNS browse is skipped, so the SSDP search and the event still follow.
                try
                {
                    await DiscoverMDNSServices(TimeSpan.FromSeconds(_scanTime));
                }
                catch
                {
                }
                try
                {
                    var scanTime = TimeSpan.FromSeconds(_scanTime);
                    await DiscoverSsdpDevices(scanTime);
                    // Retries once with the same window if nothing has been found; mDNS results
                    // count as found here, so any mDNS device suppresses the retry.
                    if (!_discoveredDevices.Any())
                        await DiscoverSsdpDevices(scanTime);
                }
                catch
                {
                }
                // Devices are split by exact runtime type, so subclasses of SsdpDevice or
                // MDNSService would go into neither list.
                var result = await _qcClient.PredictiveDiscovery(_discoveredDevices.Where(f => f.GetType() == typeof(SsdpDevice)).Cast<SsdpDevice>().ToList(),
                                                                 _discoveredDevices.Where(f => f.GetType() == typeof(MDNSService)).Cast<MDNSService>().ToList());
                // Starts true and turns false on the first failed post, while every remaining
                // device is still posted; with no MAC-bearing devices it stays true.
                bool trackResult = true;
                var deviceToTrack = _discoveredDevices.Where(f => !string.IsNullOrWhiteSpace(f.MacAddress)).ToList();
                foreach (var discoveredDevice in deviceToTrack)
                {
                    var logsResult = await _reportClient.LogDevice(discoveredDevice);
                    if (!logsResult && trackResult) trackResult = false;
                }
                if (DiscoveryFinished != null)
                    DiscoveryFinished(this, _discoveredDevices.Count > 0, result, _discoveredDevices, trackResult);
                // A new list rather than Clear, so the list passed to subscribers keeps its
                // contents.
                _discoveredDevices = new List<IpDeviceBase>();
            }
        }

        /// <summary>
        /// Fetches each description URL in turn over one HttpClient with a one-minute timeout; a
        /// failure on one location is skipped and the rest continue.
        /// </summary>
        private async System.Threading.Tasks.Task DownloadDescriptionFiles(List<Uri> locations)
        {
            using (var client = new HttpClient())
            {
                client.Timeout = TimeSpan.FromMinutes(1);
                foreach (var location in locations)
                {
                    try
                    {
                        // The status code is not checked; whatever body arrives becomes the device
                        // description.
                        using (var response = await client.GetAsync(location, HttpCompletionOption.ResponseHeadersRead))
                        {
                            var content = await response.Content.ReadAsByteArrayAsync();
                            var device = new SsdpDevice(content, location, _ipToMacResolver.GetMacAddress(location.Host));
                            // Devices with identical description bytes are kept once, compared
                            // through their Base64 form.
                            if (!_discoveredDevices.Where(f => f.GetType() == typeof(SsdpDevice)).Cast<SsdpDevice>().Any(f => f.Base64Str == device.Base64Str))
                            {
                                lock (_discoveredDevices)
                                    _discoveredDevices.Add(device);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        private async System.Threading.Tasks.Task DiscoverSsdpDevices(TimeSpan scanTime)
        {
            var foundDevices = await _locator.SearchAsync(scanTime);
            // Only responders that have a description URL with a non-empty path are fetched.
            var locationList = foundDevices.Where(f => f.DescriptionLocation != null && !string.IsNullOrWhiteSpace(f.DescriptionLocation.AbsolutePath)).Select(f => f.DescriptionLocation).ToList();
            await DownloadDescriptionFiles(locationList);
        }
        private async System.Threading.Tasks.Task DiscoverMDNSServices(TimeSpan scanTime)
        {
            // Browses for the scan window, then resolves each found domain key to the hosts
            // offering it.
            var browseResult = await ZeroconfResolver.BrowseDomainsAsync(scanTime);
            foreach (var service in browseResult.Select(f => f.Key))
            {
                var hosts = await ZeroconfResolver.ResolveAsync(service);
                foreach (var host in hosts)
                {
                    var serviceNames = new List<string>();
                    foreach (var key in host.Services.Keys)
                    {
                        serviceNames.Add(host.Services[key].Name);
                    }
                    // Each resolved host becomes one device, named by its display name, with its
                    // MAC looked up from its IP address.
                    var device = new MDNSService(host.DisplayName, _ipToMacResolver.GetMacAddress(host.IPAddress), serviceNames);
                    _discoveredDevices.Add(device);
                }
            }
        }
    }
}
