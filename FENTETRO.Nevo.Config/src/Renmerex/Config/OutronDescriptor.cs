/*
 * Holds one outron entry read by XmlSerializer: its name, a mode string and a Breaks flag. Both
 * strings are stored upper-cased, so they can be compared in a single case.
 */
using System.Xml.Serialization;

namespace FENTETRO.Nevo.Config
{
    [XmlRoot("OutronDescriptor")]
    public class OutronDescriptor
    {
        private string _mode;
        private string _outron;

        public OutronDescriptor()
        {
        }

        [XmlElement("Breaks")]
        public bool Breaks { get; set; }

        [XmlElement("Mode")]
        public string Mode
        {
            get { return _mode; }
            set { _mode = value.ToUpper(); }
        }

        [XmlElement("Outron")]
        public string Outron
        {
            get { return _outron; }
            set { _outron = value.ToUpper(); }
        }
    }
}
