/*
 * Identifies the transport an IDataComm uses; Unknown is zero.
 */
namespace FENTETRO.Services.Blaster
{
    public enum DataCommType : int
    {
        Unknown = 0,
        Serial = 1,
        TCP = 2,
        WifiDirect = 3,
        BLE = 4
    }
}
