using System.Reflection;
using System.Xml.Serialization;
using FENTETRO.Renmerex.Common.Constants;
using FENTETRO.Renmerex.ObjectStore;
using FENTETRO.Renmerex.Xml;

namespace FENTETRO.Renmerex.Config.HomeControl
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum IRAccessoryType
    {
        None = 0,
        WiFiIRbridge,
        BLEPortal,
        Demo
    }
}
