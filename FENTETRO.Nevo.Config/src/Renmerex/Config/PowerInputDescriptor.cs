/*
 * Describes one power or input key for XmlSerializer: its key number, its label and a Disabled
 * flag serialized under its own name.
 */
using System.Xml.Serialization;

namespace FENTETRO.Nevo.Config
{
    [XmlRoot("PowerInputList")]
    public class PowerInputDescriptor
    {
        public PowerInputDescriptor()
        {
        }

        public bool Disabled { get; set; }

        [XmlElement("KeyID")]
        public int KeyID { get; set; }

        [XmlElement("Label")]
        public string Label { get; set; }
    }
}
