/*
 * Computes an HMAC-SHA256 over the UTF-8 bytes of stringToSign, keyed with the UTF-8 bytes of key,
 * and returns the raw 32-byte digest.
 */
using System.Security.Cryptography;
using System.Text;
using FENTETRO.NevoSmart.Tools.IpDiscovery.Interfaces;

namespace NevoSmart.Android.Utils
{
    public class AzureStringToSignHasher : IAzureStringToSignHasher
    {
        public byte[] GetHash(string key, string stringToSign)
        {
            return new HMACSHA256(Encoding.UTF8.GetBytes(key)).ComputeHash(Encoding.UTF8.GetBytes(stringToSign));
        }
    }
}
