using System.Xml.Serialization;
using FENTETRO.Nevo.ObjectStore;

namespace FENTETRO.Nevo.Config
{
    #region Shortcuts

    /// <summary>
    /// Where a shortcut finishes; TargetDeviceRN is relevant only when Target is Device.
    /// </summary>
    public enum EndStateType
    {
        None,
        Shows,
        Guide,
        Device,

        // Other spellings of a device target, as the shortcut wizard writes them.
        OfDevice = Device,
        Hardkey = Device
    }

    [XmlRoot("EndState")]
    public class EndState
    {
        [XmlElement("Target")]
        public EndStateType Target { get; set; }

        [XmlElement("TargetDeviceRN")]
        public int TargetDeviceRN { get; set; }

    }
    #endregion
}
