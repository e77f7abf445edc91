/*
 * A Control serialized as a Button element, adding button, function and state identifiers as plain
 * string elements with no logic of their own.
 */
using System.Xml;
using System.Xml.Serialization;

namespace FENTETRO.Nevo.Config
{
    [XmlRoot("Button")]
    public class Button : Control
    {
        [XmlElement("ButtonID")]
        public string ButtonID
        {
            get;
            set;
        }

        [XmlElement("FunctionID")]
        public string FunctionID
        {
            get;
            set;
        }

        [XmlElement("State")]
        public string State
        {
            get;
            set;
        }
    }
}
