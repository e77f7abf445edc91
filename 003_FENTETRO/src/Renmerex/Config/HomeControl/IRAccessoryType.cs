using System.Reflection;
using System.Xml.Serialization;
using FENTETRO.Nevo.ObjectStore;

namespace FENTETRO.Nevo.Config.HomeControl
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
