/*
 * Collects Portal IR bridges by starting a discovery through the setup service of
 * JavaServicesManager.Singleton and blocking until a callback reports the result.
 * DiscoveryIRBridges subscribes a fresh PortalDiscoveryCallback, resets _eventDiscoveryCompleted,
 * and starts discovery. discoveryCallback_DiscoveryIsCompleted stores the status and the found MAC
 * strings in shared fields and then sets that event. After the wait, the calling thread turns each
 * MAC string into a BlasterInfo. The caller gets an empty list when there is no setup service,
 * when the start call returns nonzero, or when the wait times out.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services.Blaster;
using FENTETRO.Services.Services;

namespace FENTETRO.Services.Blaster
{
    public class PortalDiscovery
    {
        private const byte DestinationMaxQ = 0x01;
        private const int MinPacketLength = 3;
        private const int ThreadSleepInterval = 10;
        private bool _disconnectRequest = false;
        private string[] _foundBlasters = null;
        private List<string> _blasterIPs = new List<string>();
        private ManualResetEvent _eventDiscoveryCompleted = new ManualResetEvent(false);
        private ManualResetEvent _eventFinished = new ManualResetEvent(false);
        private List<BlasterInfo> _irBridges = new List<BlasterInfo>();
        private int _status = 0;
        private object _writeLockObject = new object();

        public PortalDiscovery()
        {
        }

        /// <summary>
        /// This can run on another thread. The fields are written before Set, so once WaitOne
        /// returns in DiscoveryIRBridges the waiting thread finds _foundBlasters already filled in.
        /// </summary>
        private void discoveryCallback_DiscoveryIsCompleted(int status, string[] blasters)
        {
            _status = status;
            _foundBlasters = blasters;
            _eventDiscoveryCompleted.Set();
        }

        public List<BlasterInfo> DiscoveryIRBridges(int timeout)
        {
            // A new list is made on each call, so a list returned by an earlier call is not
            // appended to later.
            _irBridges = new List<BlasterInfo>();
            _status = 0;

            PortalDiscoveryCallback discoveryCallback = new PortalDiscoveryCallback();
            discoveryCallback.DiscoveryIsCompleted += discoveryCallback_DiscoveryIsCompleted;

            // The event is reset before discovery starts, so a Set left over from an earlier run
            // cannot end this wait at once.
            _eventDiscoveryCompleted.Reset();
            var manager = JavaServicesManager.Singleton;
            var setupService = manager.SetupService;

            if (setupService != null)
            {
                var ret = setupService.StartPortalDiscovery(manager.Session, manager.AuthenticationKey, discoveryCallback);
                // When the first call returns 6, the call is made once more with a session from
                // RenewSession. Any other nonzero code skips the wait and gives an empty list.
                if (ret == 6)
                {
                    ret = setupService.StartPortalDiscovery(manager.RenewSession(), manager.AuthenticationKey, discoveryCallback);
                }

                if (ret == 0 && _eventDiscoveryCompleted.WaitOne(20 * 1000)) // discovery for 20 secs.
                {
                    if (_foundBlasters != null)
                    {
                        // Each MAC string is used as both MACAddress and Address. Platform and
                        // Name are always "Portal", and IR keep-alive is switched on.
                        foreach (var blasterMAC in _foundBlasters)
                        {
                            try
                            {
                                BlasterInfo info = new BlasterInfo();
                                info.MACAddress = blasterMAC;
                                info.Address = blasterMAC;
                                info.Platform = "Portal";
                                info.Name = "Portal";
                                info.IRKeepAlive = true;
                                _irBridges.Add(info);
                            }
                            catch (Exception ex)
                            {
                                Debug.WriteLine(ex.ToString());
                            }
                        }
                    }
                }
            }

            return _irBridges;
        }
    }
}
