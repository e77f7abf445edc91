/*
 * String values for BlasterInfo.Platform, plus the MAC prefix that identifies Hashi bridges.
 */
namespace FENTETRO.Services.Blaster
{
    public sealed class IRBridgePlatform
    {
        public const string HashiIRBridge = "Hashi";
        public const string HashiIRBridgeMAC = "00:e0:4c:81:96";
        public const string PCSiumulationIRBridge = "PC";
        public const string PortalIRBridge = "Portal";
    }
}
