/*
 * Describes a device template as XmlSerializer reads it: a PageTemplates array of page template
 * types and an Overrides list of strings, while Pages is skipped by the serializer.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FENTETRO.Nevo.Config
{
    [XmlRootAttribute("DeviceTemplate")]
    public class DeviceTemplate
    {
        public DeviceTemplate()
        {
        }

        [XmlArray("PageTemplates")]
        public PageTemplateType[] PageTemplates { get; set; }

        [XmlIgnore]
        public List<Page> Pages { get; set; }

        [XmlArray("Overrides")]
        [XmlArrayItem("Override")]
        public List<string> Overrides { get; set; }
    }
}
