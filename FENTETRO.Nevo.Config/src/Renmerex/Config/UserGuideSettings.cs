/*
 * Settings object for XML serialization, holding a GuideRN value and an unsigned Filters value.
 */
using System.Xml.Serialization;

namespace FENTETRO.Nevo.Config
{
    public class UserGuideSettings
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances.
        /// </summary>
        public UserGuideSettings()
        {
        }

        [XmlElement("GuideRN")]
        private int GuideRN { get; set; }

        [XmlElement("Filters")]
        public uint Filters { get; set; }
    }
}
