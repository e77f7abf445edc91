/*
 * Signing hook for the shared access signature: it returns the raw hash of stringToSign under the
 * key, and the caller Base64-encodes it.
 */
namespace FENTETRO.NevoSmart.Tools.IpDiscovery.Interfaces
{
    public interface IAzureStringToSignHasher
    {
        byte[] GetHash(string key, string stringToSign);
    }
}
