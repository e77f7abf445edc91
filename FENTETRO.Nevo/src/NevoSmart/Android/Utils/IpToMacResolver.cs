using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using FENTETRO.NevoSmart.Tools.IpDiscovery.Abstract;

namespace NevoSmart.Android.Utils
{
    public class IpToMacResolver : IpToMacResolverBase
    {
        /// <summary>
        /// Setting: the kernel's ARP table, /proc/net/arp on the tablet. It points at this machine's file
        /// that stubs/LocalServers gives its device a row in.
        /// </summary>
        public static string ArpTableFile { get; set; } = Path.Combine(Path.GetTempPath(), "arp");

        public IpToMacResolver() : base(new DnsService())
        {

        }
        
        /// <summary>
        /// Reads the kernel ARP table, skipping its header row, and maps each IP address (column 0)
        /// to its lowercase hardware address (column 3).
        /// </summary>
        protected override Dictionary<string, string> GetArpTable()
        {
            List<string> arpEntries = File.ReadLines(ArpTableFile).Skip(1).ToList();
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
