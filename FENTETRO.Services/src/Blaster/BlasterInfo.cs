/*
 * Holds what the app knows about one IR bridge: address, MAC, name, platform, port and keep-alive
 * flag. It is built from a discovery packet, a Bluetooth peripheral, another BlasterInfo or a
 * stored configuration entry.
 */
using FENTETRO.Nevo.Config;
namespace FENTETRO.Services.Blaster
{
    public class BlasterInfo
    {
        public string Address;
        public string MACAddress;
        public string Name;
        public string Platform;
        public int Port;
        public bool IRKeepAlive;
        public BLEPeripheral Peripheral;

        public BlasterInfo()
        {
        }

        /// <summary>
        /// A Bluetooth bridge has no IP, so its UUID text is used as both address and MAC, with
        /// port 0 and the Portal platform.
        /// </summary>
        public BlasterInfo(BLEPeripheral peripheral)
        {
            Peripheral = peripheral;
            Address = peripheral.UUIDText;
            MACAddress = peripheral.UUIDText;
            Name = Peripheral.Name;
            Port = 0;
            IRKeepAlive = false;
            Platform = "Portal";
        }

        /// <summary>
        /// Copies every field except Peripheral, which stays null in the copy.
        /// </summary>
        public BlasterInfo(BlasterInfo info)
        {
            Address = info.Address;
            Name = info.Name;
            MACAddress = info.MACAddress;
            Port = info.Port;
            Platform = info.Platform;
            IRKeepAlive = info.IRKeepAlive;
        }

        public BlasterInfo(FENTETRO.Nevo.Config.Blaster blaster)
        {
            Address = blaster.Address;
            Name = blaster.Name;
            MACAddress = blaster.MACAddress;
            Port = blaster.Port;
            Platform = blaster.Platform;
            IRKeepAlive = blaster.IRKeepAlive;
        }
    }
}
