// Replacement of the Rssdp library's DiscoveredSsdpDevice: one reply to an SSDP search.
using System;

namespace Rssdp
{
    public class DiscoveredSsdpDevice
    {
        /// <summary>The LOCATION header: where the device's description file is served.</summary>
        public Uri DescriptionLocation { get; set; }
        /// <summary>The USN header: the unique name of the device or of one of its types.</summary>
        public string Usn { get; set; }
    }
}
