// Stand-in of the Azure Event Hub that IP discovery posts its device reports to
// ({hub}/messages?timeout=60&api-version=2014-01): it checks each post's SharedAccessSignature (key name,
// expiry, resource, HMAC-SHA256 of the url-encoded resource, a newline and the expiry) and keeps the
// bodies it accepts, answering 201 Created as the Event Hub does, else 401. It prints each accepted device
// report: the device's name (mDNS: its services) and MAC address.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LocalServers
{
    public class EventHubSink : HttpServer
    {
        private const string Scheme = "SharedAccessSignature ";
        private readonly string _keyName;
        private readonly string _key;
        private readonly ConcurrentQueue<string> _bodies = new ConcurrentQueue<string>();

        /// <summary>The key name and key default to the ones the app signs with (MacReportCredentials).</summary>
        public EventHubSink(int port = 8702, string keyName = "<shared-access-key-name>", string key = "<shared-access-key>")
            : base("EventHub", port)
        {
            _keyName = keyName;
            _key = key;
        }

        /// <summary>The bodies of the accepted posts, in order.</summary>
        public IReadOnlyList<string> Bodies { get { return _bodies.ToList(); } }

        protected override void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            if (request.HttpMethod != "POST" || !request.Url.AbsolutePath.EndsWith("/messages"))
            {
                Reply(context.Response, 404, "text/plain", "no such event hub");
                return;
            }
            string why = CheckSignature(request.Headers["Authorization"], request.Url.AbsoluteUri);
            if (why != null)
            {
                Reply(context.Response, 401, "text/plain", why);
                return;
            }
            var body = ReadBody(request);
            _bodies.Enqueue(body);
            // The app's device report: the MAC, and the device's SSDP description (its name printed) or mDNS services.
            var post = JObject.Parse(body);
            var report = JObject.Parse((string)post["CommandOutput"]);
            var device = report["ssdp"] == null ? report["mDNSNames"].ToString(Formatting.None)
                : (string)QuickSetLiteServer.Identify("SSDP", QuickSetLiteServer.FromBase64((string)report["ssdp"]))["Name"];
            Console.WriteLine("EventHub\taccepted {0} of {1}, MAC {2}", post["CommandName"], device, report["macAddresses"][0]["mac"]);
            Reply(context.Response, 201, "text/plain", string.Empty);
        }

        /// <summary>Null when the signature holds for this request, else why not.</summary>
        private string CheckSignature(string authorization, string requestUrl)
        {
            if (authorization == null || !authorization.StartsWith(Scheme))
                return "no SharedAccessSignature";
            var fields = authorization.Substring(Scheme.Length).Split('&')
                .Select(f => f.Split(new[] { '=' }, 2)).Where(f => f.Length == 2)
                .GroupBy(f => f[0]).ToDictionary(g => g.Key, g => g.First()[1]);
            string sr, sig, se, skn;
            if (!fields.TryGetValue("sr", out sr) || !fields.TryGetValue("sig", out sig) || !fields.TryGetValue("se", out se) || !fields.TryGetValue("skn", out skn))
                return "sr, sig, se and skn are needed";
            if (skn != _keyName)
                return "unknown key name";
            long expiry;
            if (!long.TryParse(se, out expiry) || expiry < DateTimeOffset.UtcNow.ToUnixTimeSeconds())
                return "expired";
            if (!requestUrl.StartsWith(WebUtility.UrlDecode(sr), StringComparison.OrdinalIgnoreCase))
                return "the signature is for another resource";
            // The string signed is the resource as sent (url-encoded), a newline and the expiry.
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(_key)))
            {
                var expected = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(sr + "\n" + se)));
                return expected == WebUtility.UrlDecode(sig) ? null : "bad signature";
            }
        }
    }
}
