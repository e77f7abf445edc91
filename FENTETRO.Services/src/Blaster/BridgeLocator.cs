/*
 * Starts IR bridge searches in the background and reports them through static events.
 * SearchStarted fires on the caller's thread before the work begins. The discovery itself runs on
 * a task, and SearchCompleted fires on that task's thread with the list of bridges found, which
 * may be empty. Because the events are static, handlers stay attached across every search until
 * they are removed.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services.Managers;

namespace FENTETRO.Services.Blaster
{
    /// <summary>
    /// new class for scanning ir blaster
    /// </summary>
    public static class BridgeLocator
    {
        /// <summary>
        /// Passed as the timeout in milliseconds; for Wi-Fi discovery it only bounds the UDP
        /// fallback.
        /// </summary>
        private const int DiscoveryTimeout = 10000;
        public delegate void BlasterSearchCompletedEventHandler(List<BlasterInfo> blasterIps);
        public delegate void EmptyDelegate();

        public static event BlasterSearchCompletedEventHandler SearchCompleted;
        public static event EmptyDelegate SearchStarted;
        public static event EmptyDelegate NoWiFi;


        /// <summary>
        /// When Wi-Fi is off, only NoWiFi is raised, and neither SearchStarted nor SearchCompleted
        /// fires.
        /// </summary>
        public static void Locate()
        {
            if (!NevoWiFiManager.IsWiFiEnabled)
            {
                if (NoWiFi != null)
                    NoWiFi();
                return;
            }

            if (SearchStarted != null)
            {
                SearchStarted();
            }
            var result = new List<BlasterInfo>();
            
            // The current SSID becomes the network name that BlasterDiscovery checks against
            // before opening its sockets.
            var discovery = new BlasterDiscovery(NevoWiFiManager.SSID);
            Task.Factory.StartNew(() =>
            {
                Debug.WriteLine("++++++++++++++++++ Start IR Bridge discovery....");
                var blasterIps = discovery.DiscoveryIRBridges(DiscoveryTimeout);
                if (blasterIps != null)
                {
                    Debug.WriteLine("++++++++++++++++++ IR Bridge discovery: found bridges..." + blasterIps.Count);
                    result.AddRange(blasterIps);
                }

                // Each event is checked for subscribers before it is invoked, so a search with no
                // listeners still runs and then ends quietly.
                if (SearchCompleted != null)
                {
                    Debug.WriteLine("++++++++++++++++++ IR Bridge discovery: SearchCompleted. result count: " + result.Count);
                    SearchCompleted(result);
                }
                Debug.WriteLine("++++++++++++++++++ IR Bridge discovery: DONE!");
                
            });
        }

        /// <summary>
        ///     Locate by Bluetooth using Portal app discovery
        /// </summary>
        public static void LocatePortal()
        {
            if (SearchStarted != null)
            {
                SearchStarted();
            }
            var result = new List<BlasterInfo>();

            var discovery = new PortalDiscovery();
            Task.Factory.StartNew(() =>
            {
                Debug.WriteLine("++++++++++++++++++ Start Portal IR Bridge discovery....");
                var blasterIps = discovery.DiscoveryIRBridges(DiscoveryTimeout);
                if (blasterIps != null)
                {
                    Debug.WriteLine("++++++++++++++++++ Portal IR Bridge discovery: found bridges...");
                    result.AddRange(blasterIps);
                }
                if (SearchCompleted != null)
                {
                    SearchCompleted(result);
                }
				Debug.WriteLine("++++++++++++++++++ IR Bridge discovery: DONE!");
            });
        }
    }
}
