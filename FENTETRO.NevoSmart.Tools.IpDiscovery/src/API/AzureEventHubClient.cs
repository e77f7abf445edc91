/*
 * Posts one discovered device as a JSON tracking command to an event hub endpoint and reports
 * success as a bool. Each call creates a new HttpClient and adds a shared access signature
 * Authorization header taken from the credentials. It wraps the device, together with the local IP
 * from the DNS service, in a MacAddressTrackCommand and then serializes it.
 */
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using FENTETRO.NevoSmart.Tools.IpDiscovery.Abstract;
using FENTETRO.NevoSmart.Tools.IpDiscovery.Entities;
using FENTETRO.NevoSmart.Tools.IpDiscovery.Interfaces;

namespace FENTETRO.NevoSmart.Tools.IpDiscovery.API
{
    internal class AzureEventHubClient
    {
        private readonly AzureEventHubCredentialsBase _credentials;
        private readonly IDnsService _dnsService;
        public AzureEventHubClient(AzureEventHubCredentialsBase credentials, IDnsService dnsService)
        {
            if (credentials == null) throw new ArgumentNullException("credentials");
            if (dnsService == null) throw new ArgumentNullException("dnsService");
            _credentials = credentials;
            _dnsService = dnsService;
        }

        public async Task<bool> LogDevice(IpDeviceBase device)
        {
            var result = await SendRequest(device);
            return result;
        }

        private async Task<bool> SendRequest(IpDeviceBase device)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    // The command is built per request, so its timestamps and local IP reflect the
                    // moment of sending.
                    var command=new MacAddressTrackCommand(device, _dnsService.GetLocalIp());
                    client.DefaultRequestHeaders.Accept.Clear();
                    // AuthorizationHeaderValue is recomputed on every read, so each post carries a
                    // signature that expires one week from now.
                    client.DefaultRequestHeaders.Add("Authorization", _credentials.AuthorizationHeaderValue);
                    HttpContent content = new StringContent(JsonConvert.SerializeObject(command), Encoding.UTF8, "application/atom+xml");
                    var result = await client.PostAsync(_credentials.PostLink, content);
                    // Only 201 Created counts as success; any other status, including 200, falls
                    // through to false.
                    if (result.StatusCode == HttpStatusCode.Created)
                        return true;
                }
            }
            catch (Exception)
            { 
            }
            // Reached on any status other than Created, or on any exception from building,
            // serializing or posting.
            return false;
        }
    }
}
