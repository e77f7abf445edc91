/*
 * Client for a JSON-over-HTTP service. Authenticate must run first, because it stores the
 * fentetroRc value that PredictiveDiscovery sends with its request. PredictiveDiscovery packs mDNS
 * and SSDP devices into one signature list, Base64-encodes it and posts it. Both calls go through
 * SendRequest, which returns the body only on HTTP 200 and null otherwise, and both report their
 * outcome as bools.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using FENTETRO.NevoSmart.Tools.IpDiscovery.API.ResponseHandlers;
using FENTETRO.NevoSmart.Tools.IpDiscovery.Entities;
using Zeroconf;

namespace FENTETRO.NevoSmart.Tools.IpDiscovery.API
{
    internal class QCClient
    {
        /// <summary>
        /// Setting: the QuickSetLite service address. It points at this machine (stubs/LocalServers).
        /// </summary>
        public static string ServiceUrl { get; set; } = "http://127.0.0.1:8701/QuickSetLite.svc";
        /// <summary>
        /// Stays null until Authenticate succeeds; string.Format renders null as empty, so calling
        /// PredictiveDiscovery first sends an empty fentetroRc.
        /// </summary>
        private string _fentetroRc;
        private string _oemId;
        private string _userId;
        public QCClient(string userId, string oemId)
        {
            if (string.IsNullOrWhiteSpace(userId)) throw new ArgumentNullException("userId");
            if (string.IsNullOrWhiteSpace(oemId)) throw new ArgumentNullException("oemId");
            _oemId = oemId;
            _userId = userId;
        }
        public async Task<bool> Authenticate()
        {
            // Sends {"oemId":..., "userId":...}; a null result means a non-200 reply or a failed
            // request.
            var result = await SendRequest("AuthenticateUser", string.Format("{{\"oemId\":\"{0}\", \"userId\":\"{1}\"}}", _oemId, _userId));
            if (!string.IsNullOrWhiteSpace(result))
            {
                _fentetroRc = JsonConvert.DeserializeObject<AuthenticateResponse>(result).fentetroRc;
            }
            // A failed call leaves any earlier fentetroRc in place, so success is judged on the
            // stored value rather than on this reply.
            return !string.IsNullOrWhiteSpace(_fentetroRc);
        }
        public async Task<bool> PredictiveDiscovery(List<SsdpDevice> ssdpDevices, List<MDNSService> mdnsDevices)
        {
            // Going by the code, ssdpDevice collects the mDNS signatures and mdnsDevice the SSDP
            // ones; they are concatenated in that order into the Devices array.
            string ssdpDevice = string.Empty;
            string mdnsDevice = string.Empty;
            // Running DeviceID: mDNS devices take 0 to n-1, and SSDP numbering starts from n.
            int deviceCounter = 0;
            string payload;
            if (mdnsDevices != null && mdnsDevices.Count > 0)
            {
                var signatures = new List<string>();
                for (int i = 0; i < mdnsDevices.Count; i++)
                {
                    var mdnsHost = mdnsDevices[i].Host;
                    var mdnsServices = mdnsDevices[i].Services.GetComaSeparatedString(true);
                    // Example: host "tv" with services a and b gives {"ServiceNames":["a","b"],
                    // "HostNames":["tv"]}, which is then Base64-encoded as that device's mDNS
                    // signature.
                    var mDNSJson = string.Format("{{\"ServiceNames\":[{0}], \"HostNames\":[{1}]}}", mdnsServices, "\"" + mdnsHost + "\"");
                    var signature = GetSignature(i, "mDNS", mDNSJson.ToBase64());
                    signatures.Add(signature);
                }
                // The signatures are already JSON objects, so they are joined without quoting.
                ssdpDevice = signatures.GetComaSeparatedString(false);
                deviceCounter = signatures.Count;
            }

            if (ssdpDevices != null && ssdpDevices.Count > 0)
            {
                var signatures = new List<string>();
                // Adds a leading comma only when mDNS entries come first, which keeps the Devices
                // array well formed.
                mdnsDevice = string.IsNullOrWhiteSpace(ssdpDevice) ? string.Empty : ",";
                for (int i = 0; i < ssdpDevices.Count; i++)
                {
                    // deviceCounter also grows on each pass, so IDs step by two: with 2 mDNS
                    // devices, the SSDP IDs are 2, 4, 6.
                    var signature = GetSignature(i + deviceCounter, "SSDP", ssdpDevices[i].Base64Str);
                    signatures.Add(signature);
                    deviceCounter++;
                }
                mdnsDevice = mdnsDevice + signatures.GetComaSeparatedString(false);
            }
            // Wraps the Devices array in an envelope that is itself Base64-encoded and placed in
            // inputJson, so the device signatures end up encoded twice.
            payload = string.Format("{{\"FormatVersion\":1,\"PredictiveOptions\":{{\"FormatVersion\":1,\"OnlyUseFilterTypes\":null,\"ExcludeFilterTypes\":null,\"OnlyUseAtrtributes\":null,\"ExcludeAttributes\":null,\"RequestAttributes\":null}},\"Devices\":[{0}{1}]}}", ssdpDevice, mdnsDevice);
            payload = payload.ToBase64();
            var req = string.Format("{{\"fentetroRc\":\"{0}\",\"inputJson\":\"{1}\"}}", _fentetroRc, payload);
            var result = await SendRequest("PredictiveDiscovery", req);
            // Success needs a 200 reply whose PredictiveDiscoveryResult is 0; outputJson is not
            // read.
            return !string.IsNullOrWhiteSpace(result) && JsonConvert.DeserializeObject<PredictiveDiscoveryResponse>(result).PredictiveDiscoveryResult == 0;
        }

        /// <summary>
        /// Posts content to ServiceUrl/methodName with JSON accept and content types, and returns
        /// the body on 200. It returns null on any other status or on any exception.
        /// </summary>
        private async Task<string> SendRequest(string methodName, string content)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    HttpContent c = new StringContent(content, Encoding.UTF8, "application/json");
                    var httpResponse = await client.PostAsync(string.Format("{0}/{1}", ServiceUrl, methodName), c);
                    if (httpResponse.StatusCode == HttpStatusCode.OK)
                    {
                        var result = await httpResponse.Content.ReadAsStringAsync();
                        return result;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Builds one device entry: type (mDNS or SSDP) becomes the key in Signatures, and the
        /// already encoded signature becomes its single array element.
        /// </summary>
        private string GetSignature(int id, string type, string signature)
        {
            return string.Format("{{\"FormatVersion\":1,\"DeviceID\":{0},\"Signatures\":{{\"{2}\":[\"{1}\"]}},\"DefiniteAttributes\":null,\"PotentialAttributes\":null,\"PredictiveOptions\":null}}", id, signature, type);
        }
    }
}
