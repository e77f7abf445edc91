/*
 * DNS abstraction: Resolve maps a host to an IP string, where callers treat an empty result as
 * unresolved; GetLocalIp supplies this machine's address for tracking messages.
 */
namespace FENTETRO.NevoSmart.Tools.IpDiscovery.Interfaces
{
    public interface IDnsService
    {
        string Resolve(string host);
        string GetLocalIp();
    }
}
