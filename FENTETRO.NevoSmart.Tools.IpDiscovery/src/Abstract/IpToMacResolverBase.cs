/*
 * Maps a host to a MAC address by resolving it through the DNS service and looking the resulting
 * IP up in an ARP table supplied by a subclass.
 */
using System;
using System.Collections.Generic;
using FENTETRO.NevoSmart.Tools.IpDiscovery.Interfaces;

namespace FENTETRO.NevoSmart.Tools.IpDiscovery.Abstract
{
    public abstract class IpToMacResolverBase
    {
        private readonly IDnsService _dnsService;
        protected IpToMacResolverBase(IDnsService dnsService)
        {
            if (dnsService == null) throw new ArgumentNullException("dnsService");
            _dnsService = dnsService;
        }

        public IDnsService DnsService
        {
            get { return _dnsService; }
        }
        /// <summary>
        /// Keys are IP strings and values are MAC strings; the table is fetched again on every
        /// GetMacAddress call.
        /// </summary>
        protected abstract Dictionary<string, string> GetArpTable();
        public string GetMacAddress(string host)
        {
            try
            {
                var table = GetArpTable();
                var ip = _dnsService.Resolve(host);
                // If resolution yields nothing, the host itself is used as the IP.
                if(string.IsNullOrWhiteSpace(ip))
                {
                    ip=host;
                }
                if (!string.IsNullOrWhiteSpace(ip) && table.ContainsKey(ip))
                {
                    return table[ip];
                }
            }
            catch (Exception)
            {
            }
            // An empty string means unknown: either there was no table entry, or the table or DNS
            // lookup threw.
            return string.Empty;
        }
    }
}
