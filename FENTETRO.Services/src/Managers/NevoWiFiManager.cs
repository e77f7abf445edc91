/*
 * Wraps the platform Wi-Fi service held in the static AndroidWifiManager field. Every member
 * checks that field for null and treats a null as no Wi-Fi, so outside code must assign it before
 * any call does real work. Address queries turn the connection's packed integer into dotted text.
 * They fall back to the loopback address when Wi-Fi is off or the address is filtered out, and
 * that fallback makes the validity checks report false. SelectSSID scans, reuses or adds a network
 * configuration, enables it, then polls the connected name and local address for up to twenty
 * seconds; a lock-guarded flag lets only one selection run at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Net;
using FENTETRO.NevoCommon.Interfaces;
using Android.Content;
using Android.App;
using Android.Net.Wifi;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services.Managers;
using System.Threading;
using ServiceStack.Text;

namespace FENTETRO.Services.Managers
{
	/// <summary>
	/// The constructor builds an instance with no state; all behaviour lives in static members that
	/// share AndroidWifiManager and the selection flag.
	/// </summary>
	public class NevoWiFiManager
	{
        /// <summary>
        /// GetWiFiState casts the platform's Wi-Fi state integer straight to this enum, so the
        /// numbers must stay 0 to 4 in this order to line up with Android's disabling, disabled,
        /// enabling, enabled and unknown constants.
        /// </summary>
        public enum WiFiState
        {
            Disabling = 0,
            Disabled = 1,
            Enabling = 2,
            Enabled = 3,
            Unknown = 4
        }

        /// <summary>
        /// One scan entry, with its received level converted once, in the constructor, to a 0 to
        /// 100 percentage.
        /// </summary>
        public class SSIDInfo
        {
            /// <summary>
            /// Top of the scale: any level stronger than this maps to 100.
            /// </summary>
            private const int MIN_RSSI = -45;
            /// <summary>
            /// Bottom of the scale: any level weaker than this maps to 0.
            /// </summary>
            private const int MAX_RSSI = -95;

            public string SSID = string.Empty;
            public string BSSID = string.Empty;
            public int SignalStrength = 0;

            public SSIDInfo(string ssid, string bssid, int level)
            {
                SSID = ssid;
                BSSID = bssid;

                // convert the wifi strength from RSSI (-55dBm) to a precentage scale ( 0% to 100%)
                // according to the formula: 
                //   - any level above -45 is 100%
                //   - any level below -95 is 0%
                //   - between -45dM and -95dBm the scale is modrate, each 1 dBm = %2

                if (level > MIN_RSSI)
                {
                    SignalStrength = 100;
                }
                else if (level < MAX_RSSI)
                {
                    SignalStrength = 0;
                }
                else
                {
                    // Linear step of 2 per dBm. A level of -70 gives 100 - ((-45 - -70) * 2) = 100
                    // - 50 = 50, and -95 gives exactly 0, so the three branches meet without a
                    // jump.
                    SignalStrength = 100 - ((MIN_RSSI - level) * 2);                    
                }
            }

        }

        /// <summary>
        /// Holds no state: each property reads the matching static member on every access, so the
        /// values it reports are current at the moment of reading.
        /// </summary>
        public class WiFiManagerHelper : IWiFiManager
        {
            public WiFiManagerHelper()
            {
            }

            public string IPAddress
            {
                get
                {
                    return GetLocalAddress();
                }
            }

            public bool IsWiFiEnabled
            {
                get
                {
                    return NevoWiFiManager.IsWiFiEnabled;
                }
            }

            public string MACAddress
            {
                get
                {
                    return NevoWiFiManager.MACAddress;
                }
            }

            public string SSID
            {
                get
                {
                    return NevoWiFiManager.SSID;
                }
            }
        }

        /// <summary>
        /// Shared platform handle, which stays null until outside code assigns it because
        /// Initialize does nothing. While it is null, every operation returns its empty, false or
        /// Unknown result.
        /// </summary>
        public static WifiManager AndroidWifiManager = null;
        public static Context ApplicationContext = null;
 
        /// <summary>
        /// Link-local prefix, which a device assigns itself when no DHCP answer arrives;
        /// IsIPAddressValid rejects addresses that start with it.
        /// </summary>
        public const string AUTO_IP_ADDRESS_START = "169.254.";
        public const string DEF_DISABLED_IP_ADDRESS = "0.0.0.0";
        public const string DEFAULTLOCALLOOPIPADDRESS = "127.0.0.1";
        private const string BROADCAST_ADDRESS = "255";
        public const int IPAddressLength = 4;
        private const string RegexValidateUCENetwork = @"^10\.41\.5\.([1-9]|[1-9][0-9]|1([0-9][0-9])|2([0-4][0-9]|5[0-5]))$";
        public const string PolynesiaAPIPAddress = "192.168.0.1";
        /// <summary>
        /// When SelectSSID has to add a new configuration, a name starting with either prefix gets
        /// the first preset key.
        /// </summary>
        public const string PolynesizRemoteSSIDPrefix = "FENTETRO ";
        public const string PolynesizRemoteSSIDPrefix2 = "REMOTE-CTL";

        private static readonly char[] Period = new char[] { '.' };
        /// <summary>
        /// Guards only the reads and writes of _working. The selection itself runs outside the
        /// lock, so other threads are turned away rather than blocked.
        /// </summary>
        private static object _lockObject = new object();
        private static bool _working = false;

		public NevoWiFiManager ()
		{
		}

        /// <summary>
        /// The platform packs the IPv4 address with the first octet in the lowest byte, so bytes
        /// are read from low to high: 0x0100A8C0 gives 192.168.0.1. Masking with 0xff keeps each
        /// octet positive even when a high last octet makes the int negative.
        /// </summary>
        private static string ConvertIntToString(int ip)
        {
            return ((ip & 0xff) + "." + ((ip >> 8) & 0xff) + "." + ((ip >> 16) & 0xff) + "." + ((ip >> 24) & 0xff));
        }

        /// <summary>
        /// Does nothing if the handle is null or the platform call throws. The new state is not
        /// confirmed, so a caller that needs the outcome should read GetWiFiState later.
        /// </summary>
        public static void EnableWiFi( bool enable )
        {
            try
            {
                if (AndroidWifiManager != null)
                {
                    AndroidWifiManager.SetWifiEnabled(enable);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Blocks the calling thread for about two seconds after the platform accepts a scan
        /// request, then reads whatever results the platform holds. Returns an empty list when the
        /// handle is null, the request is refused or anything throws. Entries with empty names are
        /// skipped, and a name seen from several access points appears once per BSSID.
        /// </summary>
        public static List<SSIDInfo> GetAllSSIDInfoInRange()
        {
            List<SSIDInfo> list = new List<SSIDInfo>();

            if (AndroidWifiManager != null)
            {
                try
                {
                    Debug.WriteLine("GetAllSSIDInfoInRange - start scanning...");
                    if (AndroidWifiManager.StartScan())
                    {
                        Debug.WriteLine("GetAllSSIDInfoInRange - start scanning successful");
                        // A fixed wait for scan results to arrive; no completion notice is
                        // awaited.
                        Thread.Sleep(2000);
                        IList<ScanResult> results = AndroidWifiManager.ScanResults;
                        if (results != null)
                        {
                            foreach (ScanResult result in results)
                            {
                                if (!string.IsNullOrEmpty(result.Ssid))
                                {
                                    SSIDInfo info = new SSIDInfo(result.Ssid, result.Bssid, result.Level);
                                    list.Add(info);
                                    Debug.WriteLine("SSID: " + info.SSID + " - " + info.BSSID + " - "  + info.SignalStrength);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                { }
            }

            return list;
        }

        public static string GetAPIPAddress()
        {
            string apIPAddress = string.Empty;
            string localAddress = GetLocalAddress();

            if (IsIPAddressValid(localAddress))
            {
                int i = localAddress.LastIndexOf('.');
                if (i > 0)
                {
                    apIPAddress = localAddress.Substring(0, i) + ".1";
                }
            }

            return apIPAddress;
        }

        public static string GetBroadcastAddress()
        {
            return IPAddress.Broadcast.ToString();
        }

        public static string GetLocalAddress()
        {
            string ipAddress = null;
            try
            {
                IPAddress addr = GetLocalIPAddress();
                if (addr != null)
                {
                    ipAddress = addr.ToString();
                }
            }
            catch (Exception)
            { }
            return ipAddress;
        }

        /// <summary>
        /// Gives the loopback address whenever the handle is null, Wi-Fi is disabled or the address
        /// read fails IsIPAddressValid. Null comes back only if an exception is thrown before the
        /// fallback is set.
        /// </summary>
        public static IPAddress GetLocalIPAddress()
        {
            IPAddress ipAddress = null;

            try
            {
                if ((AndroidWifiManager != null) && (AndroidWifiManager.IsWifiEnabled))
                {
                    ipAddress = IPAddress.Parse(ConvertIntToString(AndroidWifiManager.ConnectionInfo.IpAddress));
                }

                // If ((IP Address Not fount) OR (IP not Valid - shuold be other then 0.0.0.0 or 127.0.0.1or 169.254.x.x)
                // return Local Host Address
                if ((ipAddress == null) || (!IsIPAddressValid(ipAddress.ToString())))
                {
                    ipAddress = IPAddress.Parse(DEFAULTLOCALLOOPIPADDRESS);
                }
            }
            catch (Exception)
            { }

            return ipAddress;
        }

        /// <summary>
        /// Checks shape only: true when the text splits into exactly four dot-separated parts. So
        /// "a.b.c.d" passes, "1.2.3" and "1.2.3.4.5" fail, and the octets themselves are not
        /// checked.
        /// </summary>
        public static bool HasValidIPFormat(string ipAddress)
        {
            bool hasValidIPFormat = false;

            try
            {
                if (ipAddress != null && ipAddress.Length > 0)
                {
                    string[] ipParts = ipAddress.Split(Period);

                    if (ipParts != null && ipParts.Length == IPAddressLength)
                    {
                        hasValidIPFormat = true;
                    }
                }

            }
            catch (Exception)
            { }

            return hasValidIPFormat;
        }

        public static void Initialize()
        {

        }

        /// <summary>
        /// Applies the check to the current local address. Because GetLocalAddress falls back to
        /// loopback, this is false whenever Wi-Fi is off.
        /// </summary>
        public static bool IsIPAddressValid()
        {
            bool isIValid = false;
            try
            {
                isIValid = IsIPAddressValid(GetLocalAddress());
            }
            catch (Exception)
            { }

            return isIValid;
        }

        public static bool IsIPAddressValid(string ipAddress)
        {
            bool isIValid = false;

            try
            {
                //Ignor the local host, the 0.0.0.0, and the auto assignment addresses
                if (HasValidIPFormat(ipAddress))
                {
                    // These are substring checks, not equality. An address is rejected if the
                    // loopback or all-zero text appears anywhere in it, or if it starts with the
                    // link-local prefix.
                    if (((ipAddress.IndexOf(DEFAULTLOCALLOOPIPADDRESS) < 0) &&
                         (ipAddress.IndexOf(DEF_DISABLED_IP_ADDRESS) < 0) &&
                         (!ipAddress.StartsWith(AUTO_IP_ADDRESS_START))))
                    {
                        isIValid = true;
                    }
                }
            }
            catch (Exception)
            { }
            return isIValid;
        }

        /// <summary>
        /// Cuts the address at its last colon, dropping the colon and everything after it. Null and
        /// text without a colon are left unchanged.
        /// </summary>
        public static void RemovePortFromAddress(ref string address)
        {
            if (address != null)
            {
                int index = address.LastIndexOf(":", address.Length, address.Length);
                if (index != -1)
                {
                    address = address.Substring(0, index);
                }
            }
        }

        /// <summary>
        /// Returns false at once, without waiting, if another selection is running. Returns true
        /// when already connected to the name, or when the platform accepts enabling the network.
        /// In that second case it then blocks for up to twenty seconds waiting for the connection,
        /// and the result stays true even if the wait times out. A name missing from a fresh scan
        /// yields false.
        /// </summary>
        public static bool SelectSSID(string name)
        {
            bool result = false;
            bool isNetworkSelectionInProcess = true;

            // Test-and-set under the lock, so two threads cannot both see false and start
            // selecting.
            lock (_lockObject)
            {
                isNetworkSelectionInProcess = _working;
                if (!isNetworkSelectionInProcess)
                {
                    _working = true;
                }
            }

            if (isNetworkSelectionInProcess == false)
            {
                try
                {
                    bool needToComplete = false;
                    // Android stores network names wrapped in double quotes, so both the bare name
                    // and the quoted name are compared against configured and connected networks.
                    string newSsidName = "\"" + name + "\"";

                    // This path handles a non-empty name that differs from the current network.
                    // The connected name is compared in both bare and quoted form, so an existing
                    // connection is not redone.
                    if (!string.IsNullOrEmpty(name) && !name.Equals(SSID) && !newSsidName.Equals(SSID) && (AndroidWifiManager != null))
                    {
                        List<SSIDInfo> ssidsList = GetAllSSIDInfoInRange();
                        if (ssidsList != null)
                        {

                            // The target must appear in the scan. When several access points share
                            // the name, the first in scan order is used.
                            SSIDInfo targetInfo = ssidsList.Where(ssid => ssid.SSID == name).FirstOrDefault();

                            // Search for an already configured NetWork
                            // Usually when a TV is setup with User WiFi credentials the network named is left in " "
                            WifiConfiguration matchingConfiguredNetwork = AndroidWifiManager.ConfiguredNetworks.Where(
                                conf => (conf.Ssid == name) || (conf.Ssid == newSsidName)).FirstOrDefault();

                            // If net we have this named already if the user profile disable it
                            // So using this call we should enable it.
                            if ((matchingConfiguredNetwork != null) && (targetInfo != null))
                            {
                                // Reuses the stored entry; the true argument asks the platform to
                                // disable the other networks so this one is chosen.
                                result = AndroidWifiManager.EnableNetwork(matchingConfiguredNetwork.NetworkId, true);
                            }
                            else if (targetInfo != null)
                            {
                                // No stored entry exists, so a new WPA-PSK configuration is built.
                                WifiConfiguration proxyConfiguration = new WifiConfiguration();
                                proxyConfiguration.Ssid = "\"" + name + "\"";
                                proxyConfiguration.HiddenSSID = true;

                                // A name matching neither prefix group gets no key, so its entry
                                // is added without a passphrase.
                                if ((name.StartsWith(PolynesizRemoteSSIDPrefix)) || (name.StartsWith(PolynesizRemoteSSIDPrefix2)))
                                {
                                    proxyConfiguration.PreSharedKey = "\"REMOTE_WIFI_PASSPHRASE\"";
                                }
                                else if ((name.StartsWith("nevo")) || (name.StartsWith("DPG-Dlink")))
                                {
                                    proxyConfiguration.PreSharedKey = "\"NEVO_WIFI_PASSPHRASE\"";
                                }

                                // Pins the configuration to the access point seen in the scan.
                                proxyConfiguration.Bssid = targetInfo.BSSID;

                                proxyConfiguration.AllowedGroupCiphers.Set((int)GroupCipherType.Tkip);
                                proxyConfiguration.AllowedGroupCiphers.Set((int)GroupCipherType.Ccmp);
                                proxyConfiguration.AllowedKeyManagement.Set((int)KeyManagementType.WpaPsk);
                                proxyConfiguration.AllowedPairwiseCiphers.Set((int)PairwiseCipherType.Tkip);
                                proxyConfiguration.AllowedPairwiseCiphers.Set((int)PairwiseCipherType.Ccmp);
                                proxyConfiguration.AllowedProtocols.Set((int)ProtocolType.Wpa);

                                // The platform returns -1 when it rejects the configuration; the
                                // result then stays false and no wait follows.
                                int iNetworkId = AndroidWifiManager.AddNetwork(proxyConfiguration);

                                if (iNetworkId != -1)
                                {
                                    result = AndroidWifiManager.EnableNetwork(iNetworkId, true);
                                }
                                else
                                {
                                    Debug.WriteLine("Failed to select new SSID: " + name);
                                }
                            }

                            // The wait below runs only after a successful enable request.
                            needToComplete = result;
                        }
                    }
                    else if (!string.IsNullOrEmpty(name) && ((name == SSID) || (newSsidName == SSID)))
                    {
                        // Already on the requested network: success with no scan and no wait.
                        needToComplete = false;
                        result = true;
                    }

                    if (needToComplete)
                    {                    

                        // Polls every 500 ms for about 20 seconds. It stops once the connected
                        // name matches and the local address is neither loopback nor link-local.
                        int now = Environment.TickCount;
                        // Wait for new IP address to show up
                        while (((Math.Abs(Environment.TickCount - now)) < 20000))
                        {
                            Debug.WriteLine(" ------------------- Checking local IP: " + GetLocalAddress());
                            if ((IsIPAddressValid()) && ((name == SSID) || (newSsidName == SSID)))
                            {
                                Debug.WriteLine(" ------------------- Has valid local IP: " + GetLocalAddress());
                                break;
                            }
                            System.Threading.Thread.Sleep(500);
                        }
                    }
                }
                finally
                {
                    // The flag is cleared on every path that set it, exceptions included, so a
                    // later call can select again.
                    lock (_lockObject)
                    {
                        _working = false;
                    }
                }
            }

            return result;
        }

        public static void Shutdown()
        {

        }

        /// <summary>
        /// Unknown when the handle is null; otherwise the platform's integer, cast to WiFiState
        /// without a range check.
        /// </summary>
        public static WiFiState GetWiFiState
        {
            get
            {
                WiFiState state = WiFiState.Unknown;
                if (AndroidWifiManager != null)
                {
                    state = (WiFiState)AndroidWifiManager.WifiState;
                }
                return state;
            }
        }

        public static bool IsInUCENetwork
        {
            get
            {
                Regex regExUCENetwork = new Regex(RegexValidateUCENetwork);
                return (regExUCENetwork.IsMatch(GetLocalAddress()));
            }
        }

        public static bool IsWiFiEnabled
        {
            get
            {
                bool isEnabled = false;
                if (AndroidWifiManager != null)
                {
                    isEnabled = AndroidWifiManager.IsWifiEnabled;
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Empty string when the handle is null or the read throws.
        /// </summary>
        public static string MACAddress
        {
            get
            {
                string ConnectedSSID = string.Empty;
                if (AndroidWifiManager != null)
                {
                    try
                    {
                        ConnectedSSID = AndroidWifiManager.ConnectionInfo.MacAddress;
                    }
                    catch (Exception)
                    { }
                }
                return ConnectedSSID;
            }
        }

        /// <summary>
        /// Empty string when the handle is null or the read throws.
        /// </summary>
        public static string SSID
        {
            get
            {
                string ConnectedSSID = string.Empty;
                if (AndroidWifiManager != null)
                {
                    try
                    {
                        // Android returns the name in double quotes when it can be decoded as
                        // UTF-8. SelectSSID compares both the bare and the quoted name with this
                        // value.
                        ConnectedSSID = AndroidWifiManager.ConnectionInfo.SSID;
                    }
                    catch (Exception)
                    { }
                }
                return ConnectedSSID;
            }
        }

        /// <summary>
        /// Each read returns a new helper; since helpers hold no state, any two are
        /// interchangeable.
        /// </summary>
        public static IWiFiManager WiFiManager
        {
            get
            {
                return new WiFiManagerHelper();
            }
        }
    }
}
