/*
 * Enumerates BLE states; Unknown is zero, so an unset value reads Unknown.
 */
namespace FENTETRO.Services
{
    public enum BLEState : int
    {
        Unknown = 0,
        Ready,
        Off,
        Reset,
        Unsupported,
        Unauthorized,
    }
}
