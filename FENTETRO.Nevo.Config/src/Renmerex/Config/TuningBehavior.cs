using System.Xml.Serialization;

namespace FENTETRO.Nevo.Config
{
    /// <summary>
    /// TuningBehavior defines selected optional behaviors when tuning a channel on a set top box.
    /// </summary>
    [XmlRoot("TuningBehavior")]
    public class TuningBehavior
    {
        private string _Delimiter;

        [XmlElement("CDRN")]
        public int CDRN
        {
            get
            {
                return _CDRN;
            }
            set
            {
                _CDRN = value;
            }
        }
        /// <summary>
        /// Defaults to -1 so a value never set or read from XML stays distinct from a real zero.
        /// </summary>
        private int _CDRN = -1;

        /// <summary>
        /// Common delimiter used for outron to send set top box
        /// </summary>
        [XmlElement("Delimiter")]
        public string Delimiter
        {
            get { return _Delimiter; }

            set
            {
                // Assigns only on change; there is no other side effect, so null and empty strings
                // pass straight through.
                if (_Delimiter != value)
                {
                    _Delimiter = value;
                }
            }
        }

        /// <summary>
        /// Whether to send the channel digit digits with a specific number of digits
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public enum ChannelDigitFormat
        {
            /// <summary>
            /// None leaves the channel digits unpadded; the others name a fixed digit count, for
            /// example FourDigits for channel 7.
            /// </summary>
            None,
            TwoDigits,
            ThreeDigits,
            FourDigits,

            // Other spellings, as the tuning wizard and ChannelFavoriteHelper write them.
            Double = TwoDigits,
            Triple = ThreeDigits,
            FormatMajor = TwoDigits,
            FormatMinor = ThreeDigits,
            FormatMinorAmerica = FourDigits
        }
        private ChannelDigitFormat _digitFormat;

        [XmlElement("DigitFormat")]
        public ChannelDigitFormat DigitFormat
        {
            get { return _digitFormat; }

            set
            {
                if (_digitFormat != value)
                {
                    _digitFormat = value;
                }
            }
        }

        /// <summary>
        /// Holds the pick string for the enter key sent after the digits; null when the XML omits
        /// it.
        /// </summary>
        [XmlElement("EnterKeyPick")]
        public string EnterKeyPick
        {
            get { return _EnterKeyPick; }

            set
            {
                if (_EnterKeyPick != value)
                {
                    _EnterKeyPick = value;
                }
            }
        }
        private string _EnterKeyPick;
    }
}
