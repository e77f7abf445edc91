/*
 * Looks up addresses through System.Net.Dns and returns the first address of a host entry as text.
 * GetLocalIp resolves the machine's own host name and returns an empty string when that name is
 * blank. Both methods turn any exception, including one from an empty address list, into an empty
 * string.
 */
using System;
using System.Linq;
using System.Net;
using FENTETRO.NevoSmart.Tools.IpDiscovery.Interfaces;

namespace NevoSmart.Android.Utils
{
    internal class DnsService : IDnsService
    {
        public string GetLocalIp()
        {
            try
            {
                var hostname = Dns.GetHostName();

                if (!string.IsNullOrWhiteSpace(hostname))
                {
                    return Dns.GetHostEntry(hostname)?.AddressList.First().ToString();
                }                
            }
            catch
            {
            }
            return string.Empty;
        }

        public string Resolve(string host)
        {
            try
            {
                return Dns.GetHostEntry(host)?.AddressList?.First().ToString();
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }
    }
}
