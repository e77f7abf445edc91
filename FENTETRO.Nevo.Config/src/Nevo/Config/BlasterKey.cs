/*
 * Describes one key of a blaster key map: its id plus mode and outron strings, which are stored
 * upper-cased.
 */
using System;
using System.Xml.Serialization;
using FENTETRO.Nevo.ObjectStore;

namespace FENTETRO.Nevo.Config
{
    [XmlRoot("BlasterKey")]
    public class BlasterKey
    {
        private string _Modes, _Outron;

        public BlasterKey()
        {
        }

        public BlasterKey(int Id, string Modes, string Outron)
        {
            KeyId = Id;
            this.Modes = Modes;
            this.Outron = Outron;
        }

        [XmlElement("KeyId")]
        public int KeyId
        {
            get;
            set;
        }

        [XmlElement("Modes")]
        public string Modes
        {
            get
            {
                return _Modes;
            }
            set
            {
                // Upper-casing on every set, including XML deserialization through the property,
                // keeps stored values in one case; null stays null.
                _Modes = (value == null)? null : value.ToUpper();
            }
        }

        [XmlElement("Outron")]
        public string Outron
        {
            get
            {
                return _Outron;
            }
            set
            {
                // Same normalization as Modes.
                _Outron = (value == null)? null : value.ToUpper();
            }
        }
    }
}
