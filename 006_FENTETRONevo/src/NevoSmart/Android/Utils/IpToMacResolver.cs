using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using FENTETRO.NevoSmart.Tools.IpDiscovery.Abstract;

namespace NevoSmart.Android.Utils
{
    public class IpToMacResolver : IpToMacResolverBase
    {
        public IpToMacResolver() : base(new DnsService())
        {

        }
        
        /// <summary>
        /// Reads the kernel ARP table, skipping its header row, and maps each IP address (column 0)
        /// to its lowercase hardware address (column 3).
        /// </summary>
        protected override Dictionary<string, string> GetArpTable()
        {
            List<string> arpEntries = File.ReadLines("/proc/net/arp").Skip(1).ToList();
            Dictionary<string, string> arpDict = new Dictionary<string, string>();

            if (arpEntries != null && arpEntries.Count() > 0)
            {
                foreach (string row in arpEntries)
                {
                    var splittedElements = Regex.Split(row, @"\s+");
                    // Dictionary.Add throws if an IP address repeats, and a row with fewer than
                    // four fields throws as well.
                    arpDict.Add(splittedElements[0], splittedElements[3].ToLower());
                }
            }

            return arpDict;
        }
    }
}
