/*
 * Finds IR bridges on the local network and returns their addresses. DiscoveryIRBridges asks the
 * setup service to run discovery and feeds the service's packet strings into
 * discovery_NCPacketEvent, which turns each packet into a BlasterInfo in _irBridges. When no setup
 * service is available, it runs a UDP NCDiscovery broadcast for the timeout instead, using the
 * same handler. Discover is a separate path. It opens send and receive sockets on port 4000
 * through InitializeSocket, unicasts a request to each host of the local subnet with WriteBytes,
 * and collects replies in RecvCallback. _disconnectRequest and _eventFinished coordinate these
 * threads, and Close releases the sockets.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services.Managers;
using FENTETRO.Services.Protocol;
using FENTETRO.Services.Services;

namespace FENTETRO.Services.Blaster
{
    public class BlasterDiscovery
    {
        private const byte DestinationMaxQ = 1;
        private const int MinPacketLength = 3;
        private const int ThreadSleepInterval = 10;
        private const int SuccessStatus = 0;
        private const int SessionExpiredStatus = 6;
        /// <summary>
        /// Prefix written in front of every request packet by WriteBytes, so each datagram is three
        /// bytes longer than the packet itself.
        /// </summary>
        private static readonly byte[] OzmoPacketHeader = new byte[] { 1, 0, 0 };
        /// <summary>
        /// Set by TerminateSocket and cleared by InitializeSocket; RecvCallback checks it so that
        /// no new receive is started once the sockets are being torn down.
        /// </summary>
        private bool _disconnectRequest;
        private string _apName = string.Empty;
        private string[] _foundBlasters;
        private string _localIPAddress = string.Empty;
        private int _port;
        private UdpClient _recvClient;
        private UdpClient _sendClient;
        /// <summary>
        /// Filled from receive callbacks on other threads while Discover polls Count; Discover
        /// clears it at the start of each run.
        /// </summary>
        private List<string> _blasterIPs = new List<string>();
        /// <summary>
        /// Signalled by the service's completion callback; DiscoveryIRBridges resets it before
        /// starting so an earlier signal cannot end the wait early.
        /// </summary>
        private ManualResetEvent _eventDiscoveryCompleted = new ManualResetEvent(false);
        /// <summary>
        /// Signalled when RecvCallback records a reply; Discover waits on it when its sweep ends
        /// with no reply yet.
        /// </summary>
        private ManualResetEvent _eventFinished = new ManualResetEvent(false);
        private List<BlasterInfo> _irBridges = new List<BlasterInfo>();
        private int _status;
        /// <summary>
        /// Serialises WriteBytes so that concurrent callers never share _sendClient mid-send.
        /// </summary>
        private object _writeLockObject = new object();

        /// <summary>
        /// The access point name is kept so InitializeSocket can check that the device is still on
        /// that network; the local address is read once here and reused for binding the receive
        /// socket.
        /// </summary>
        public BlasterDiscovery(string apName)
        {
            _apName = apName;
            _localIPAddress = NevoWiFiManager.GetLocalAddress();
            _port = 4000;
        }

        /// <summary>
        /// This functions starts the IRBridge UDP discovery process, sending a UDP discovery packet
        /// over the network. Returns a list of blasters discovered.
        /// Timeout is provided in miliseconds.
        /// </summary>
        public List<BlasterInfo> DiscoveryIRBridges(int timeout)
        {
            // A new list on every call, so results from an earlier run are never returned again;
            // the method returns this list, which is empty rather than null when nothing is found.
            _irBridges = new List<BlasterInfo>();
            var discoveryCallback = new BlasterDiscoveryCallback();
            discoveryCallback.DiscoveryIsCompleted += discoveryCallback_DiscoveryIsCompleted;

            _eventDiscoveryCompleted.Reset();
            var jManager = JavaServicesManager.Singleton;

            var ss = jManager.SetupService;
            if (ss != null)
            {
                var status = ss.StartBlasterDiscovery(jManager.Session, jManager.AuthenticationKey,
                    discoveryCallback);
                // An expired session gets exactly one retry with a renewed session; any other
                // non-zero status skips straight to returning the empty list.
                if (status == SessionExpiredStatus)
                {
                    status = ss.StartBlasterDiscovery(jManager.RenewSession(), jManager.AuthenticationKey, discoveryCallback);
                }

                // The service path always waits up to 20000 ms for the completion callback; the
                // timeout argument only sets the sleep of the UDP fallback below.
                if (status == SuccessStatus && _eventDiscoveryCompleted.WaitOne(20000))
                {
                    var blaster = ss.GetBlasterInfo(jManager.Session, jManager.AuthenticationKey);
                    if (blaster != null)
                    {
                        foreach (var pString in blaster)
                        {
                            try
                            {
                                // Each string from the service is parsed as a packet and passed to
                                // the same handler the UDP path uses; a string that fails to parse
                                // is logged and skipped, so one bad entry does not drop the
                                // others.
                                var packet = new NCPacket(pString);
                                discovery_NCPacketEvent(this, packet);
                            }
                            catch (System.Exception ex)
                            {
                                Debug.WriteLine(ex.ToString());
                            }
                        }
                    }
                }
            }
            else
            {
                //was not able to bind to service, do UDP discovery
                var discovery = new NCDiscovery();
                discovery.NCPacketEvent += discovery_NCPacketEvent;
                if (discovery.Start())
                {
                    // The device's own IP and port 0 are placeholders, replaced by
                    // SetConnectionInfo with the address and port of the discovery socket that
                    // bridges should reply to.
                    var info = new ClientInfo(NevoWiFiManager.GetLocalIPAddress(), 0, "NevoSmart",
                        NevoWiFiManager.MACAddress, "Android");
                    info.SetConnectionInfo(discovery.UDPIPAddress, discovery.UDPPort);

                    discovery.SendDiscovery(info);
                    // Replies arrive through NCPacketEvent during this sleep, so the whole timeout
                    // always elapses even if a bridge answers at once.
                    System.Threading.Thread.Sleep(timeout);
                    discovery.Stop();
                    discovery.Dispose();
                    discovery = null;
                }
            }
            return _irBridges;
        }


        /// <summary>
        /// Runs on the service's callback thread; the status and names are stored, but only the
        /// event is used to release the wait in DiscoveryIRBridges.
        /// </summary>
        private void discoveryCallback_DiscoveryIsCompleted(int status, string[] blasters)
        {
            _status = status;
            _foundBlasters = blasters;
            _eventDiscoveryCompleted.Set();
        }

        /// <summary>
        /// Converts one discovery packet into a BlasterInfo and appends it to _irBridges; a null
        /// packet is ignored.
        /// </summary>
        private void discovery_NCPacketEvent(object sender, NCPacket packet)
        {
            if (packet != null)
            {
                var ip = string.Empty;
                // A packet received over the network carries its sender address; a packet rebuilt
                // from a service string has none, so the address is taken from its own field.
                if (packet.ReceivedFromAddress != null)
                {
                    ip = packet.ReceivedFromAddress.ToString();
                }
                else
                {
                    ip = packet["IPAddress"];
                }

                Logger.DebugWriteLine("---------- Discover IP Blaster: IP = " + ip + ", MAC = " + packet["UUID"] + ", CLient MAC = " + packet["MACAddress"] + ", Name = " + packet["NID"] + ", Platform = " + packet["Platform"] + ", KeepAlive = " + packet["KeepAlive"]);
                var irBlasterInfo = new BlasterInfo
                {
                    Address = ip,
                    MACAddress = packet["UUID"],
                    Name = packet["NID"],
                    Port = packet.GetPort(),
                    IRKeepAlive = packet.IRKeepAlive
                };

                // The platform comes from the packet when it has one. Otherwise a MAC beginning
                // with the Hashi prefix marks a Hashi bridge, and any other MAC is treated as a PC
                // simulation.
                if (packet["Platform"] != null)
                {
                    irBlasterInfo.Platform = packet["Platform"];
                }
                else if (irBlasterInfo.MACAddress.StartsWith(IRBridgePlatform.HashiIRBridgeMAC))
                {
                    irBlasterInfo.Platform = IRBridgePlatform.HashiIRBridge;
                }
                else
                {
                    irBlasterInfo.Platform = IRBridgePlatform.PCSiumulationIRBridge;
                }

                // Overwrites the name read from the packet, so every bridge found this way is
                // shown under the same fixed name.
                irBlasterInfo.Name = "Nevo IR Bridge";

                _irBridges.Add(irBlasterInfo);
            }
        }

        /// <summary>
        /// Creates and starts the receive socket lazily in the same way InitializeSocket does;
        /// errors are logged and leave _recvClient null.
        /// </summary>
        private void CheckReceiver()
        {
            try
            {
                if (_recvClient == null)
                {
                    Logger.DebugWriteLine("Recv socket is null");
                    var ep = new IPEndPoint(IPAddress.Parse(_localIPAddress), 4000);
                    _recvClient = new UdpClient();
                    _recvClient.Client.SetSocketOption(SocketOptionLevel.Socket,
                        SocketOptionName.ReuseAddress, true);
                    _recvClient.ExclusiveAddressUse = false;
                    _recvClient.Client.Bind(ep);
                    _recvClient.BeginReceive(RecvCallback, ep);
                }
            }
            catch (System.Exception ex)
            {
                Debug.WriteLine("InitializeSocket Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns true when a send socket exists after setup. Setup only happens while the current
        /// SSID matches the access point name given to the constructor, compared without regard to
        /// case. A failure to create the receive socket does not change the result.
        /// </summary>
        private bool InitializeSocket()
        {
            var result = false;
            // Existing sockets are closed first. TerminateSocket sets _disconnectRequest, so the
            // flag has to be cleared after this call, not before, or new receives would never be
            // re-armed.
            TerminateSocket();

            var apName = NevoWiFiManager.SSID;

            _disconnectRequest = false;
            Logger.DebugWriteLine("InitializeSocket...");
            if (!string.IsNullOrEmpty(_apName) && (string.Compare(_apName, apName, true) == 0))
            {
                Logger.DebugWriteLine("InitializeSocket: connected to SSID: " + _apName + " Local IP = " + _localIPAddress);
                try
                {
                    var localEndpoint = IPAddress.Parse(_localIPAddress);

                    try
                    {
                        if (_sendClient == null)
                        {
                            _sendClient = new UdpClient();
                            _sendClient.Client.SetSocketOption(SocketOptionLevel.Socket,
                                SocketOptionName.ReuseAddress, true);
                            // Bound to every interface on port 4000 with address reuse, so it can
                            // share the port with the receive socket bound just below.
                            _sendClient.Client.Bind(new IPEndPoint(IPAddress.Any, 4000));
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Debug.WriteLine("InitializeSocket Exception: Send" + ex.Message);
                    }

                    try
                    {
                        if (_recvClient == null)
                        {
                            var ep = new IPEndPoint(localEndpoint, 4000);
                            _recvClient = new UdpClient();
                            _recvClient.Client.SetSocketOption(SocketOptionLevel.Socket,
                                SocketOptionName.ReuseAddress, true);
                            _recvClient.ExclusiveAddressUse = false;
                            _recvClient.Client.Bind(ep);
                            // The endpoint is passed as async state so RecvCallback can hand it to
                            // EndReceive, which overwrites it with the sender's address.
                            _recvClient.BeginReceive(RecvCallback, ep);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Debug.WriteLine("InitializeSocket Exception: " + ex.Message);
                    }
                    if (_sendClient != null)
                    {
                        Debug.WriteLine("InitializeSocket: inited");
                        result = true;
                    }
                }
                catch (System.Exception ex)
                {
                    Debug.WriteLine("InitializeSocket Exception: " + ex.Message);
                }
            }
            else
            {
                Debug.WriteLine("InitializeSocket: failed to connect to current WiFiDirect device: " + _apName);
            }
            return result;
        }

        /// <summary>
        /// Handles one completed receive and then starts the next, keeping a single receive pending
        /// until a disconnect is requested.
        /// </summary>
        private void RecvCallback(System.IAsyncResult ar)
        {
            if (!_disconnectRequest)
            {
                var ep = ar.AsyncState as IPEndPoint;
                try
                {
                    if (_recvClient != null)
                    {
                        var buff = _recvClient.EndReceive(ar, ref ep);
                        if ((buff != null) && (buff.Length > 0))
                        {
                            // Only a 7-byte datagram whose last byte is 0x45 counts as a bridge
                            // reply; every other datagram is read and discarded.
                            if ((buff.Length == 7) && (buff[6] == 0x45))
                            {
                                //found blaster
                                _blasterIPs.Add(ep.Address.ToString());
                                _eventFinished.Set();
                            }
                        }
                    }
                    // The flag is checked again because TerminateSocket may have run while this
                    // datagram was being handled.
                    if (!_disconnectRequest)
                    {
                        if (_recvClient != null)
                            _recvClient.BeginReceive(RecvCallback, ep);
                    }
                }
                catch (System.Exception ex)
                {
                    Debug.WriteLine("RecvThreadMain: " + ex.Message);
                    // A socket error re-arms the receive so one failed datagram does not end
                    // listening; other exceptions stop the loop.
                    if (ex is SocketException && !_disconnectRequest && _recvClient != null)
                    {
                        try
                        {
                            _recvClient.BeginReceive(RecvCallback, ep);
                        }
                        catch (System.Exception ex2)
                        {
                            Debug.WriteLine("RecvThreadMain: " + ex2.Message);
                        }
                    }
                }
            }
        }

        private void DisconnectProcess()
        {
            TerminateSocket();
        }

        private void TerminateSocket()
        {
            // Set before the sockets close so a receive callback triggered by the close does not
            // start another receive.
            _disconnectRequest = true;

            try
            {
                if (_sendClient != null)
                {
                    try
                    {
                        _sendClient.Close();
                    }
                    catch (System.Exception ex)
                    {
                        Debug.WriteLine("InitializeSocket Exception: " + ex.Message);
                    }
                    finally
                    {
                        // Cleared in finally so that WriteBytes and InitializeSocket see no socket
                        // even if Close threw.
                        _sendClient = null;
                    }
                }
                if (_recvClient != null)
                {
                    _recvClient.Close();
                    _recvClient = null;
                }
            }
            catch (System.Exception ex)
            {
                Debug.WriteLine("InitializeSocket Exception: " + ex.Message);
            }
        }

        public void Close()
        {
            TerminateSocket();
        }

        /// <summary>
        /// to discover IR BRIDGE found in SSID.
        /// </summary>
        public string Discover(string ssid)
        {
            var device = string.Empty;
            _blasterIPs.Clear();
            bool result = InitializeSocket();

            if(result)
            {
				Logger.DebugWriteLine("---------- Discover IP Blaster: " + ssid + " - " +  Thread.CurrentThread.ManagedThreadId);
                try
                {
                    // Re-read here, so the sweep uses the current address even though the receive
                    // socket was bound with the value read in the constructor.
                    _localIPAddress = NevoWiFiManager.GetLocalAddress();
                    // Keeps everything up to and including the last dot. For a local address
                    // ending in ".20", hosts .1 to .253 of that prefix are tried, .20 is skipped,
                    // and the loop stops early once any reply has been recorded.
                    var localEndpoint = _localIPAddress.Substring(0, _localIPAddress.LastIndexOf('.') + 1);

                    _eventFinished.Reset();
                    for (int i = 1; i < 254; i++)
                    {
                        var ep = localEndpoint + i.ToString();

                        if (string.Compare(_localIPAddress, ep) != 0)
                        {
                            WriteBytes(ep);
                        }
                        if (_blasterIPs.Count > 0)
                        {
                            break;
                        }
                    }

                    if (_blasterIPs.Count == 0)
                    {
                        // When no reply came during the sweep, this waits up to 10000 ms more for
                        // the first one.
                        _eventFinished.WaitOne(10000);
                    }

                    if (_blasterIPs.Count > 0)
                    {
                        device = _blasterIPs[0];
                        Logger.DebugWriteLine(" Found IR Blaster: " + device);
                    }
                }
                catch (System.Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }
            Logger.DebugWriteLine("Blaster Discovery process : " + device);
            return device;
        }

        /// <summary>
        /// Sends one request datagram to ip on _port, made of the 3-byte header followed by the
        /// remote-info packet bytes. Returns true only when the socket reports every byte sent.
        /// </summary>
        public bool WriteBytes(string ip)
        {
            var result = false;
            lock (_writeLockObject)
            {
                try
                {
                    var packet = UAPIPacket.GetRemoteInfo();
                    var packetBytes = new List<byte>();
                    packetBytes.AddRange(packet.ToBytes());
                    var bytes = new byte[packetBytes.Count + OzmoPacketHeader.Length];

                    System.Array.Copy(OzmoPacketHeader, bytes, OzmoPacketHeader.Length);


                    System.Array.Copy(packetBytes.ToArray(), 0, bytes, OzmoPacketHeader.Length, packetBytes.Count);
                    var nBytes = _sendClient.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Parse(ip), _port));
                    if (bytes.Length == nBytes)
                    {
                        result = true;

                    }
                }
                catch (System.Exception ex)
                {
                    Debug.WriteLine("WriteBytes Exception: " + ex.Message);
                    // After a failure the send socket is closed and cleared, so later calls return
                    // false until InitializeSocket creates a new one.
                    if (_sendClient != null)
                    {
                        _sendClient.Close();
                        _sendClient = null;
                    }
                }
            }
            return result;
        }
    }
}
