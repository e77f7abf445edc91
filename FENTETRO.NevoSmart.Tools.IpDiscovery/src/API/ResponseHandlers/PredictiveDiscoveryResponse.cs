/*
 * Shape of the PredictiveDiscovery reply; QCClient treats a result of 0 as success.
 */
namespace FENTETRO.NevoSmart.Tools.IpDiscovery.API.ResponseHandlers
{
    public class PredictiveDiscoveryResponse
    {
        public int PredictiveDiscoveryResult;
        public string outputJson;
    }
}
