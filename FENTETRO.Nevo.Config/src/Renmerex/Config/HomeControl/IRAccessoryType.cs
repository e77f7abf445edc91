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
        Demo,
        IR_Blaster,
        Slingbox,
        iTach,
        IAS,

        // Other spellings, as the accessory wizard writes them. AIO goes on to pairing, which
        // only the Portal has.
        Unknown = None,
        IrBridge = WiFiIRbridge,
        Bridge = WiFiIRbridge,
        Portal = BLEPortal,
        AIO = BLEPortal,
        DemoMode = Demo,
        Blaster = IR_Blaster
    }
}
