// Stand-in of the QuickSetLite setup service (QuickSetLite.svc) that IP discovery reaches: AuthenticateUser
// signs a known OEM user in and gives a session token; PredictiveDiscovery takes the token and the base64
// device list, reads each device's mDNS or SSDP signature and answers with what it identified, which it
// prints too.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LocalServers
{
    public class QuickSetLiteServer : HttpServer
    {
        // Result codes: 0 = done; others say why not.
        private const int Ok = 0, UnknownUser = 1, NotSignedIn = 2, BadInput = 3;
        private const string ServicePath = "/QuickSetLite.svc/";
        // The accounts it knows, "oemId/userId": the app signs in as OEM my_nevo, user nevosmart.
        private static readonly string[] DefaultAccounts = { "my_nevo/nevosmart" };

        private readonly HashSet<string> _accounts;
        private readonly ConcurrentDictionary<string, string> _sessions = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentQueue<JObject> _identified = new ConcurrentQueue<JObject>();

        public QuickSetLiteServer(int port = 8701, params string[] accounts)
            : base("QuickSetLite", port)
        {
            _accounts = new HashSet<string>(accounts.Length > 0 ? accounts : DefaultAccounts);
        }

        public override string Address { get { return base.Address + "/QuickSetLite.svc"; } }
        /// <summary>Every device PredictiveDiscovery identified, in order: DeviceID, signature type, attributes.</summary>
        public IReadOnlyList<JObject> Identified { get { return _identified.ToList(); } }
        public int SignInsRefused { get { return _signInsRefused; } }
        private int _signInsRefused;

        protected override void Handle(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath;
            if (context.Request.HttpMethod != "POST" || !path.StartsWith(ServicePath))
            {
                Reply(context.Response, 404, "text/plain", "no such method");
                return;
            }
            JObject request;
            try
            {
                request = JObject.Parse(ReadBody(context.Request));
            }
            catch (JsonException)
            {
                Reply(context.Response, 400, "text/plain", "the body is not JSON");
                return;
            }
            switch (path.Substring(ServicePath.Length))
            {
                case "AuthenticateUser":
                    Reply(context.Response, 200, "application/json", AuthenticateUser((string)request["oemId"], (string)request["userId"]).ToString());
                    break;
                case "PredictiveDiscovery":
                    Reply(context.Response, 200, "application/json", PredictiveDiscovery((string)request["fentetroRc"], (string)request["inputJson"]).ToString());
                    break;
                default:
                    Reply(context.Response, 404, "text/plain", "no such method");
                    break;
            }
        }

        private JObject AuthenticateUser(string oemId, string userId)
        {
            if (!_accounts.Contains(oemId + "/" + userId))
            {
                Interlocked.Increment(ref _signInsRefused);
                return new JObject { ["AuthenticateUserResult"] = UnknownUser, ["fentetroRc"] = "" };
            }
            var token = Guid.NewGuid().ToString("N");
            _sessions[token] = oemId + "/" + userId;
            return new JObject { ["AuthenticateUserResult"] = Ok, ["fentetroRc"] = token };
        }

        private JObject PredictiveDiscovery(string token, string inputJson)
        {
            if (string.IsNullOrEmpty(token) || !_sessions.ContainsKey(token))
                return new JObject { ["PredictiveDiscoveryResult"] = NotSignedIn, ["outputJson"] = null };
            var output = new JArray();
            try
            {
                var input = JObject.Parse(FromBase64(inputJson));
                if ((int)input["FormatVersion"] != 1)
                    throw new FormatException("FormatVersion " + input["FormatVersion"]);
                foreach (JObject device in input["Devices"])
                {
                    foreach (var signature in (JObject)device["Signatures"])
                    {
                        foreach (var value in signature.Value)
                        {
                            var result = new JObject
                            {
                                ["DeviceID"] = device["DeviceID"],
                                ["Signature"] = signature.Key,
                                ["DefiniteAttributes"] = Identify(signature.Key, FromBase64((string)value)),
                            };
                            output.Add(result);
                        }
                    }
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is JsonException || ex is InvalidCastException || ex is NullReferenceException || ex is System.Xml.XmlException)
            {
                return new JObject { ["PredictiveDiscoveryResult"] = BadInput, ["outputJson"] = null };
            }
            foreach (JObject device in output)
            {
                _identified.Enqueue(device);
                Console.WriteLine("QuickSetLite\tidentified device {0} by {1}: {2}", device["DeviceID"], device["Signature"], device["DefiniteAttributes"].ToString(Formatting.None));
            }
            var outputJson = new JObject { ["FormatVersion"] = 1, ["Devices"] = output }.ToString(Formatting.None);
            return new JObject { ["PredictiveDiscoveryResult"] = Ok, ["outputJson"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(outputJson)) };
        }

        /// <summary>
        /// An SSDP signature is the device's UPnP description file: name, maker, model and type come from
        /// it. An mDNS signature names the host and its services.
        /// </summary>
        internal static JObject Identify(string type, string signature)
        {
            switch (type)
            {
                case "SSDP":
                    var device = XDocument.Parse(signature).Descendants().First(e => e.Name.LocalName == "device");
                    Func<string, string> field = name => device.Elements().Where(e => e.Name.LocalName == name).Select(e => e.Value.Trim()).FirstOrDefault();
                    return new JObject
                    {
                        ["Name"] = field("friendlyName"),
                        ["Brand"] = field("manufacturer"),
                        ["Model"] = field("modelName"),
                        ["DeviceType"] = field("deviceType"),
                    };
                case "mDNS":
                    var names = JObject.Parse(signature);
                    return new JObject
                    {
                        ["Name"] = names["HostNames"].First(),
                        ["Services"] = names["ServiceNames"],
                    };
                default:
                    throw new FormatException("unknown signature type " + type);
            }
        }

        internal static string FromBase64(string value)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(value));
        }
    }
}
