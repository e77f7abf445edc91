/*
 * Holds event hub connection settings and produces, on demand, the post URL and a shared access
 * signature header for it. An injected hasher computes the signature over the URL-encoded PostLink
 * and an expiry one week ahead. Each read of AuthorizationHeaderValue therefore yields a fresh
 * header, and all five constructor values must be present.
 */
using System;
using System.Net;
using FENTETRO.NevoSmart.Tools.IpDiscovery.Interfaces;
using System.Globalization;

namespace FENTETRO.NevoSmart.Tools.IpDiscovery.Abstract
{
    public abstract class AzureEventHubCredentialsBase
    {
        private readonly string _eventHubPath;
        private readonly string _servicebusNamespace;
        private readonly string _authorizationKey;
        private readonly string _authorizationKeyName;
        private readonly IAzureStringToSignHasher _hasher;

        protected AzureEventHubCredentialsBase(string servicebusNamespace,
            string eventHubPath,
            string authorizationKeyName,
            string authorizationKey,
            IAzureStringToSignHasher hasher)
        {
            if (string.IsNullOrWhiteSpace(servicebusNamespace)) throw new ArgumentNullException("servicebusNamespace");
            if (string.IsNullOrWhiteSpace(eventHubPath)) throw new ArgumentNullException("eventHubPath");
            if (string.IsNullOrWhiteSpace(authorizationKeyName)) throw new ArgumentNullException("authorizationKeyName");
            if (string.IsNullOrWhiteSpace(authorizationKey)) throw new ArgumentNullException("authorizationKey");
            if (hasher == null) throw new ArgumentNullException("hasher");
            _servicebusNamespace = servicebusNamespace;
            _eventHubPath = eventHubPath;
            _authorizationKey = authorizationKey;
            _authorizationKeyName = authorizationKeyName;
            _hasher = hasher;
        }
        /// <summary>
        /// Setting: the event hub service address ({0}, if present, is the service bus namespace); it points
        /// at this machine (stubs/LocalServers).
        /// </summary>
        public static string EventHubBaseUrl { get; set; } = "http://127.0.0.1:8702";
        internal string PostLink { get { return string.Format("{0}/{1}/messages{2}", string.Format(EventHubBaseUrl, _servicebusNamespace), _eventHubPath, "?timeout=60&api-version=2014-01"); } }
        internal string AuthorizationHeaderValue
        {
            get
            {
                // Expiry is whole Unix seconds, truncated by the int cast, plus 604800, which is
                // one week.
                var ts = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
                var week = 60 * 60 * 24 * 7;
                var expiredTime = Convert.ToString((int)ts.TotalSeconds + week);
                // The string to sign is the URL-encoded resource URI, a newline, then the expiry.
                // The sr field below must carry the same encoded URI and expiry for the signature
                // to match.
                string stringToSign = WebUtility.UrlEncode(PostLink) + "\n" + expiredTime;
                var hash = Convert.ToBase64String(_hasher.GetHash(_authorizationKey, stringToSign));
                // InvariantCulture keeps the header independent of machine culture; the hash is
                // URL-encoded because Base64 can contain +, / and =.
                return string.Format(CultureInfo.InvariantCulture, "SharedAccessSignature sr={0}&sig={1}&se={2}&skn={3}",
                    WebUtility.UrlEncode(PostLink),
                    WebUtility.UrlEncode(hash),
                    expiredTime,
                    _authorizationKeyName);
            }
        }
    }
}
