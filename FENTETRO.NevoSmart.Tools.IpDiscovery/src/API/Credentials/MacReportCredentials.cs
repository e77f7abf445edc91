/*
 * Binds the event hub credentials base to one fixed namespace, hub path, key name and key, so
 * callers supply only the hasher that signs requests.
 */
using FENTETRO.NevoSmart.Tools.IpDiscovery.Abstract;
using FENTETRO.NevoSmart.Tools.IpDiscovery.Interfaces;

namespace FENTETRO.NevoSmart.Tools.IpDiscovery.API.Credentials
{
    internal class MacReportCredentials : AzureEventHubCredentialsBase
    {
        public MacReportCredentials(IAzureStringToSignHasher hasher)
            : base(ServiceBusNamespace, EventHubPath, KeyName, Key, hasher)
        {
        }

        /// <summary>
        /// Becomes the path segment after the base URL in PostLink.
        /// </summary>
        private const string EventHubPath = "qsservicelog";
        private const string KeyName = "<shared-access-key-name>";
        private const string ServiceBusNamespace = "<service-bus-namespace>";
        private const string Key = "<shared-access-key>";
    }
}
