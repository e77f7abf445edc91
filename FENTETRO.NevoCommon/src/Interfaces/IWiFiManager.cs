/*
 * Gives a read-only view of the Wi-Fi state: whether it is enabled, plus IP address, MAC address
 * and SSID strings.
 */
namespace FENTETRO.NevoCommon.Interfaces
{
    public interface IWiFiManager
    {
        string IPAddress
        {
            get;
        }

        bool IsWiFiEnabled
        {
            get;
        }

        string MACAddress
        {
            get;
        }

        string SSID
        {
            get;
        }
    }
}
