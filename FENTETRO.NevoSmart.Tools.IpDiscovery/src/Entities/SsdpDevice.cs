/*
 * A device found by SSDP. It keeps the raw description bytes and the URL they came from, and
 * exposes them as Base64 and as UTF-8 text. The Base64 form is used for deduplication and as the
 * SSDP signature.
 */
using System;
using System.Text;
using FENTETRO.NevoSmart.Tools.IpDiscovery.Abstract;

namespace FENTETRO.NevoSmart.Tools.IpDiscovery.Entities
{
    public class SsdpDevice : IpDeviceBase
    {
        /// <summary>
        /// location.Host is read in the base call before the null check below, so a null location
        /// throws NullReferenceException rather than ArgumentNullException.
        /// </summary>
        public SsdpDevice(byte[] descriptionFileContent, Uri location, string macAddress)
            : base(location.Host, macAddress)
        {
            if (descriptionFileContent == null) throw new ArgumentNullException("descriptionFileContent");
            if (location == null) throw new ArgumentNullException("location");
            _descriptionFileContent = descriptionFileContent;
            Location = location;
        }
        private readonly byte[] _descriptionFileContent;
        /// <summary>
        /// Recomputed on every read; no encoded copy is cached.
        /// </summary>
        public string Base64Str { get { return Convert.ToBase64String(_descriptionFileContent); } }
        public Uri Location { get; private set; }
        public string Xml
        {
            get
            {
                // Decodes Base64Str back to the original bytes, then reads them as UTF-8.
                var bytes = Convert.FromBase64String(Base64Str);
                return bytes != null ? Encoding.UTF8.GetString(bytes, 0, bytes.Length) : null;
            }
        }
    }
}
