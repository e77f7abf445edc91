/*
 * Implements a UDP transport for the DataComm base: it sends framed datagrams to one remote IP and
 * port and queues the payloads of datagrams received back. Connect creates sockets lazily through
 * InitializeSocket, which proceeds only when the current Wi-Fi SSID matches the access point name
 * given at construction. WriteBytes puts a three-byte header, carrying an incrementing sequence
 * byte, in front of each payload; a failed write tears everything down through DisconnectProcess
 * so the next call rebuilds the sockets. Replies arrive through either an async BeginReceive chain
 * or a polling thread, depending on _useRecvThread. Both paths strip the header, append the
 * payload to _recQueue under _recQueueLock and raise DataAvailableEvent, and ReadBytes dequeues
 * from the same queue.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using FENTETRO.Services.Managers;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Services.Blaster
{
    public class UDPDataComm : DataComm
    {
        // Static Members
        private static readonly byte[] OzmoPacketHeader = { 0x01, 0, 0 };

        private const int BadPolynesia_MinPacketLength = 4;
        /// <summary>
        /// Milliseconds that IRKeepAliveThread sleeps between iterations while it is signaled.
        /// </summary>
        private const int DefaultIRKeepAlive         = 300;
        private const byte DestinationMaxQ           = 0x01;
        /// <summary>
        /// Number of leading header bytes stripped from each accepted datagram; it is copied into
        /// _MinPacketLength, which the receive paths use.
        /// </summary>
        private const int MinPacketLength            = 3;
        /// <summary>
        /// Local port that both the receive socket and the send socket bind to; ReuseAddress on
        /// each socket lets them share it, so outgoing datagrams also leave from this port.
        /// </summary>
        public const int RemoteRecvSocketPort        = 4000;
        public const int RemoteSocketPort            = 4000;
        /// <summary>
        /// Milliseconds the polling receive thread sleeps when no datagram is waiting.
        /// </summary>
        private const int ThreadSleepInterval        = 10;

        // Events
        private event DataAvailableHandler _dataAvailable;

        // Member Variables
        private bool _disconnectRequest;
        private IPAddress _ipAddress;
        private Thread _IRKeepAlivethread;
        /// <summary>
        /// Loop flag for the keep-alive thread; it is cleared before the event is set so the woken
        /// thread exits instead of sending.
        /// </summary>
        private bool _IRKeepAliveWorking;
        /// <summary>
        /// Gates each keep-alive iteration: while reset the thread blocks in WaitOne, and while set
        /// it loops.
        /// </summary>
        private ManualResetEvent _keepAliveManualResetEvent;
        /// <summary>
        /// Pre-incremented before every send by WriteBytes and SetSendPort; as a byte it wraps from
        /// 255 to 0 in the default unchecked context.
        /// </summary>
        private byte _packetSeq;
        private int _port;
        /// <summary>
        /// Holds the payload arrays received, oldest at index 0. It is created in InitializeSocket
        /// and read and written only under _recQueueLock.
        /// </summary>
        private ArrayList _recQueue;
        private UdpClient _recvClient;
        private UdpClient _sendClient;
        private IPEndPoint _sendEndPoint;
        private Thread _threadRecv;
        /// <summary>
        /// Chooses the receive strategy: false uses the BeginReceive callback chain, true uses the
        /// polling thread in RecvThreadMain.
        /// </summary>
        private bool _useRecvThread;
        private string _apName = String.Empty;
        private string _localIPAddress = string.Empty;
        private int _MinPacketLength = MinPacketLength;

        //Define mutex
        private Object _recQueueLock = new Object();
        /// <summary>
        /// Serializes sending, SetSendPort and Disconnect, so sockets are not closed while another
        /// thread is in the middle of a send.
        /// </summary>
        private Object _writeLockObject = new Object();


        /// <summary>
        /// IPAddress.Parse throws FormatException for a malformed string, so construction fails
        /// before any socket exists. The local address is captured once here, and every later bind
        /// uses this snapshot.
        /// </summary>
        public UDPDataComm(String apName, String ipAddress)
        {
            _apName = apName;
            _address = ipAddress;
            _ipAddress = IPAddress.Parse(ipAddress);

            _localIPAddress = NevoWiFiManager.GetLocalAddress();
            _port = RemoteSocketPort;
        }

        public override string Address
        {
            get
            {
                return (_address);
            }
        }

        public override string CommId
        {
            get
            {
                // Returns the text of the parsed address, whereas Address returns the string
                // exactly as it was passed in.
                return (_ipAddress.ToString());
            }
        }

        public override DataCommType CommType
        {
            get
            {
                return (DataCommType.WifiDirect);
            }
        }

        public override bool IsConnected
        {
            get
            {
                return (true);
            }
        }

        public override string Name
        {
            get
            {
                return (_apName);
            }
        }

        public override int Port
        {
            get
            {
                return (_port);
            }
        }

        // Public Methods
        public override bool Connect()
        {
            // Builds sockets only when no send client exists. An existing send client counts as
            // connected without the SSID being checked again.
            bool isConnected = false;

            try
            {
                // Clearing the flag first re-enables RecvCallback and RecvThreadMain after an
                // earlier disconnect.
                _disconnectRequest = false;

                if (_sendClient == null)
                {
                    isConnected = InitializeSocket();
                }
                else
                {
                    isConnected = true;
                }
            }
            catch
            {
                // Setting the flag on failure makes any pending receive callback stop reposting
                // itself.
                _disconnectRequest = true;
            }

            return isConnected;
        }

        /// <summary>
        /// Recreates the async receive socket if TerminateSocket or a failed setup left it null.
        /// WriteBytes calls this before every send so that a receive is posted before the reply can
        /// arrive.
        /// </summary>
        private void CheckReceiver()
        {
            try
            {
                if (_recvClient == null)
                {
                    Logger.DebugWriteLine("Recv socket is null");
                    IPEndPoint localEP = new IPEndPoint(IPAddress.Parse(_localIPAddress), RemoteRecvSocketPort);
                    _recvClient = new UdpClient();
                    _recvClient.Client.SetSocketOption(SocketOptionLevel.Socket,
                                                    SocketOptionName.ReuseAddress, true);
                    _recvClient.ExclusiveAddressUse = false;
                    _recvClient.Client.Bind(localEP);
                    // Posting the first receive starts the RecvCallback chain. The endpoint passed
                    // as state is reused as the ref target for EndReceive.
                    _recvClient.BeginReceive(new AsyncCallback(RecvCallback), localEP);
                }
            }
            catch(Exception ex)
            {
                Debug.WriteLine("InitializeSocket Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Discards unread payloads so that a reply read after a write is not confused with data
        /// that arrived earlier.
        /// </summary>
        private void ClearReadBuffer()
        {
            lock (_recQueueLock)
            {
                // Clear the queue
                if (_recQueue != null)
                {
                    _recQueue.Clear();
                }
            }
        }

        private void DisconnectProcess()
        {
            // The flag is set before the queue is cleared and the sockets are closed, so a
            // completing receive callback returns without reposting and the polling loop ends.
            _disconnectRequest = true;
            lock (_recQueueLock)
            {
                if (_recQueue != null)
                {
                    try
                    {
                        _recQueue.Clear();
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("Disconnect Exception: " + ex.ToString());
                    }
                }
            }
            TerminateSocket();
        }

        /// <summary>
        /// Closes any existing sockets, then builds new ones only when connected to the expected
        /// SSID. The result depends solely on the send socket; a failure while setting up receiving
        /// is logged, but the method still returns true.
        /// </summary>
        private bool InitializeSocket()
        {
            bool socketReady = false;

            TerminateSocket();

            String ssid = NevoWiFiManager.SSID;

            Logger.DebugWriteLine("InitializeSocket...");

            // The comparison ignores case, so "AP-1" matches an SSID of "ap-1". An empty _apName
            // always takes the failure branch.
            if (!String.IsNullOrEmpty(_apName) && String.Compare(_apName, ssid, true) == 0)
            {
                Logger.DebugWriteLine("InitializeSocket: connected to SSID: " + _apName + " Local IP = " + _localIPAddress);
                try
                {
                    IPAddress localIP = IPAddress.Parse(_localIPAddress);
                    try
                    {
                        if (_sendClient == null)
                        {
                            _sendEndPoint = new IPEndPoint(_ipAddress, _port);
                            _sendClient = new UdpClient();
                            _sendClient.Client.SetSocketOption(SocketOptionLevel.Socket,
                                        SocketOptionName.ReuseAddress, true); 
                            // The send socket binds to the shared local port on every interface,
                            // and ReuseAddress allows the receive socket to bind to the same port.
                            _sendClient.Client.Bind(new IPEndPoint(IPAddress.Any, RemoteRecvSocketPort));
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("InitializeSocket Exception: Send" + ex.Message);
                    }

                    try
                    {
                        // Async receiving is set up only when the polling thread is off, because
                        // RecvThreadMain creates its own receive socket.
                        if (_recvClient == null && !_useRecvThread)
                        {
                            IPEndPoint localEP = new IPEndPoint(localIP, RemoteRecvSocketPort);
                            _recvClient = new UdpClient();
                            _recvClient.Client.SetSocketOption(SocketOptionLevel.Socket,
                                        SocketOptionName.ReuseAddress, true);
                            _recvClient.ExclusiveAddressUse = false;

                            _recvClient.Client.Bind(localEP);
                            _recvClient.BeginReceive(new AsyncCallback(RecvCallback), localEP);
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("InitializeSocket Exception: " + ex.Message);
                    }

                    if (_sendClient != null)
                    {
                        Debug.WriteLine("InitializeSocket: inited");
                        socketReady = true;
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("InitializeSocket Exception: " + ex.Message);
                }

                // The queue is created once and then kept across reconnects; disconnects only
                // clear it.
                if (_recQueue == null)
                {
                    lock (_recQueueLock)
                    {
                        _recQueue = new ArrayList();
                    }
                }

                if (_useRecvThread)
                    StartRecvThread();
            }
            else
            {
                Logger.DebugWriteLine("InitializeSocket: failed to connect to current WiFiDirect device: " +
                                      _apName);
            }

            return (socketReady);
        }

        /// <summary>
        /// Loops while _IRKeepAliveWorking is true, blocking on the reset event between passes. Any
        /// exception ends the loop, and the finally clears the field so StartIRKeepAliveThread can
        /// create a new thread later.
        /// </summary>
        private void IRKeepAliveThread()
        {
            try
            {
                while (_IRKeepAliveWorking == true)
                {
                    _keepAliveManualResetEvent.WaitOne();
                    // Rechecks the flag after waking, because StopIRKeepAliveThread sets the event
                    // precisely to release this wait.
                    if (_IRKeepAliveWorking == false)
                    {
                        break;
                    }

                    // Send the Keep-Alive Packet
                    SendKeepAlivePacket();

                    Thread.Sleep(DefaultIRKeepAlive);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
            finally
            {
                _IRKeepAlivethread = null;
            }
        }

        /// <summary>
        /// Completion handler for the async receive chain; it does nothing once a disconnect has
        /// been requested, which lets the chain end. A datagram is queued only if it is at least 3
        /// bytes long and byte 0 is 0x01. Example: {0x01,0x07,0x00,0x10,0x20} queues {0x10,0x20},
        /// while a bare 3-byte header queues an empty array that ReadBytes later skips.
        /// </summary>
        private void RecvCallback(IAsyncResult ar)
        {
            if (!_disconnectRequest)
            {
                IPEndPoint localEP = ar.AsyncState as IPEndPoint;
                try
                {
                    if (_recvClient != null)
                    {
                        // EndReceive overwrites localEP with the sender's endpoint; the variable
                        // only serves as the ref target, so passing it on as state for the next
                        // receive is harmless.
                        Byte[] buffer = _recvClient.EndReceive(ar, ref localEP);
                        if (buffer != null && buffer.Length > 0)
                        {
                            StringBuilder sb = new StringBuilder();
                            foreach (Byte b in buffer)
                            {
                                sb.Append(b.ToString("X2") + " ");
                            }
                            Logger.DebugWriteLine("UDP RecvThreadMain: " + sb.ToString());
                            if (buffer.Length >= _MinPacketLength && buffer[0] == 0x01)  
                            {
                                lock (_recQueueLock)
                                {
                                    byte[] data = new byte[buffer.Length - _MinPacketLength];
                                    System.Array.Copy(buffer, _MinPacketLength, data, 0, data.Length);
                                    _recQueue.Add(data);
                                }

                                // The event is raised outside the lock, on the socket's callback
                                // thread, so handlers do not hold _recQueueLock while they run.
                                if (_dataAvailable != null)
                                {
                                    _dataAvailable(this);
                                }
                            }
                            else
                            {
                                // Rejected datagrams are only logged. When the length is
                                // sufficient but byte 0 is not 0x01, a byte 1 different from the
                                // last sent sequence is reported as a sequence mismatch, and
                                // otherwise as a wrong destination.
                                if (buffer.Length < _MinPacketLength)
                                {
                                    Logger.DebugWriteLine("UDP RecvThreadMain: invalid packet");
                                }
                                else if (buffer[1] != _packetSeq)
                                {
                                    Logger.DebugWriteLine("UDP RecvThreadMain: wrong packet seqeuence# - " +
                                        buffer[1] + " (current _packetSeq#: " + _packetSeq + ")");
                                }
                                else
                                {
                                    Logger.DebugWriteLine("UDP RecvThreadMain: wrong packet destination - " + buffer[0]);
                                }
                            }
                        }
                        // The next receive is posted only after this one is handled, so callbacks
                        // never overlap. If EndReceive throws a socket error, the catch posts the
                        // next receive instead.
                        _recvClient.BeginReceive(new AsyncCallback(RecvCallback), localEP);
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("RecvThreadMain: " + ex.Message);
                    // Only socket errors repost the receive. Any other exception, such as
                    // ObjectDisposedException after the socket is closed, ends the chain.
                    if (ex is SocketException && !_disconnectRequest && _recvClient != null)
                    {
                        try
                        {
                            _recvClient.BeginReceive(new AsyncCallback(RecvCallback), ar.AsyncState);
                        }
                        catch (Exception ex2)
                        {
                            Debug.WriteLine("RecvThreadMain: " + ex2.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Polling alternative to RecvCallback. It replaces any existing receive socket with a
        /// fresh one bound to the local IP and shared port, then polls Available, sleeping when
        /// nothing is waiting, until a disconnect is requested. Datagrams that fail the header
        /// check are dropped without logging. On exit it clears _threadRecv so StartRecvThread can
        /// start a new thread.
        /// </summary>
        private void RecvThreadMain()
        {
            try
            {
                byte[] buffer = new byte[2048];
                IPEndPoint localEP = new IPEndPoint(IPAddress.Parse(_localIPAddress), RemoteRecvSocketPort);
                if (_recvClient != null)
                {
                    _recvClient.Close();
                }
                _recvClient = new UdpClient();
                _recvClient.Client.SetSocketOption(SocketOptionLevel.Socket,
                                                SocketOptionName.ReuseAddress, true);
                _recvClient.ExclusiveAddressUse = false;
                _recvClient.Client.Bind(localEP);
                while (_disconnectRequest == false)
                {
                    if (_recvClient != null && _recvClient.Available > 0)
                    {
                        buffer = _recvClient.Receive(ref localEP);
                        if (buffer != null && buffer.Length > 0)
                        {
                            lock (_recQueueLock)
                            {
                                if (_recQueue == null)
                                {
                                    // A null queue ends the loop and therefore the thread.
                                    break;
                                }

                                if (buffer.Length >= _MinPacketLength && buffer[0] == 0x01)
                                {
                                    byte[] data = new byte[buffer.Length - _MinPacketLength];
                                    System.Array.Copy(buffer, _MinPacketLength, data, 0, data.Length);
                                    _recQueue.Add(data);

                                    StringBuilder sb = new StringBuilder();
                                    foreach (Byte b in buffer)
                                    {
                                        sb.Append(b.ToString("X2") + " ");
                                    }
                                    Logger.DebugWriteLine("UDP RecvThreadMain: " + sb.ToString());
                                }
                            }
                            // The event is raised for every non-empty datagram, after the lock has
                            // been released.
                            if (_dataAvailable != null)
                            {
                                _dataAvailable(this);
                            }
                        }
                    }
                    else
                    {
                        Thread.Sleep(ThreadSleepInterval);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("RecvThreadMain: " + ex.Message);
            }
            _threadRecv = null;
        }

        private void SendKeepAlivePacket()
        {
        }

        /// <summary>
        /// Starts the keep-alive thread only when none exists. The thread is a background thread,
        /// so it does not keep the process alive, and the event is created non-signaled, so the
        /// thread blocks until ResumeIRKeepAliveThread sets it.
        /// </summary>
        private void StartIRKeepAliveThread()
        {
            if (_IRKeepAlivethread == null)
            {
                _IRKeepAlivethread = new Thread(IRKeepAliveThread);
                _IRKeepAlivethread.IsBackground = true;
                _IRKeepAlivethread.Priority = ThreadPriority.AboveNormal;

                _IRKeepAliveWorking = true;
                _keepAliveManualResetEvent = new ManualResetEvent(false);
                _keepAliveManualResetEvent.Reset();

                _IRKeepAlivethread.Start();
            }
        }

        /// <summary>
        /// Starts the polling receive thread once. It is a foreground thread, so it runs until
        /// _disconnectRequest ends its loop.
        /// </summary>
        private void StartRecvThread()
        {
            if (_threadRecv == null)
            {
                _threadRecv = new Thread(RecvThreadMain);
                _threadRecv.Priority = ThreadPriority.BelowNormal;
                _threadRecv.Start();
            }
        }

        /// <summary>
        /// The flag is cleared before Set, so the released thread sees false and exits. The thread
        /// is not joined; its own finally clears _IRKeepAlivethread.
        /// </summary>
        private void StopIRKeepAliveThread()
        {
            if (_IRKeepAlivethread != null)
            {
                _IRKeepAliveWorking = false;
                _keepAliveManualResetEvent.Set();
                _keepAliveManualResetEvent.Close();
                _keepAliveManualResetEvent = null;
            }
        }

        // Socket Functions
        private void TerminateSocket()
        {
            try
            {
                if (_sendClient != null)
                {
                    // Closing the send client in its own try means a failure there still nulls the
                    // field and the method goes on to close the receive socket.
                    try
                    {
                        _sendClient.Close();
                    }
                    catch(Exception ex)
                    {
                        Logger.DebugWriteLine("InitializeSocket Exception: " + ex.Message);
                    }
                    finally
                    {
                        _sendClient = null;
                    }
                }

                if (_recvClient != null)
                {
                    // Closing the receive socket completes any pending BeginReceive; RecvCallback
                    // then sees the disconnect flag or a null client and stops.
                    _recvClient.Close();
                    _recvClient = null;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("InitializeSocket Exception: " + ex.Message);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // A managed dispose goes through Disconnect, which closes both sockets under the write
            // lock. The block below covers the finalizer path and anything still open.
            if (disposing)
            {
                Disconnect(true);
            }

            try
            {
                if (_recvClient != null)
                {
                    _recvClient.Close();
                    _recvClient = null;
                }

                if (_sendClient != null)
                {
                    _sendClient.Close();
                    _sendClient = null;
                }
            }
            catch(Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs under the write lock so teardown never interleaves with a send; passing false does
        /// nothing.
        /// </summary>
        public override void Disconnect(bool immediateDisconnect)
        {
            lock (_writeLockObject)
            {
                if (immediateDisconnect)
                {
                    DisconnectProcess();
                }
            }
        }

        public override void Disconnect()
        {
            Disconnect(true);
        }

        /// <summary>
        /// Resetting the event makes the keep-alive thread block at WaitOne after its current
        /// iteration, while the thread itself stays alive.
        /// </summary>
        public void PauseIRKeepAliveThread()
        {
            if (_keepAliveManualResetEvent != null)
            {
                _keepAliveManualResetEvent.Reset();
            }
        }

        /// <summary>
        /// Removes and returns the oldest non-empty payload, discarding null or empty entries along
        /// the way, and returns null when none is left. Example: [ {}, {0x10} ] removes both
        /// entries and returns {0x10}, while [ {} ] removes the entry and returns null.
        /// </summary>
        public override byte[] ReadBytes()
        {
            byte[] buffer = null;

            try
            {
                lock (_recQueueLock)
                {
                    if (_recQueue != null)
                    {
                        bool rmSyncData = true;
                        while ((_recQueue.Count > 0) && rmSyncData)
                        {
                            buffer = _recQueue[0] as byte[];
                            _recQueue.RemoveAt(0);
                            // The loop continues only while each entry it removes is null or
                            // empty.
                            rmSyncData = ((buffer == null) || (buffer.Length == 0));
                        }

                        if (rmSyncData)
                        {
                            buffer = null;
                        }
                        else
                        {
                            StringBuilder sb = new StringBuilder();
                            foreach (Byte b in buffer)
                            {
                                // Bytes are logged in decimal here, while the send and receive
                                // logs use hex.
                                sb.Append(b.ToString() + " ");
                            }
                            Logger.DebugWriteLine("UDP read data: " + sb.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("ReadBytes Exception: " + ex.Message);
            }

            return (buffer);
        }

        /// <summary>
        /// Starting the thread first guarantees the event exists before Set is called, which
        /// releases the wait loop.
        /// </summary>
        public void ResumeIRKeepAliveThread()
        {
            StartIRKeepAliveThread();

            if (_keepAliveManualResetEvent != null)
            {
                _keepAliveManualResetEvent.Set();
            }
        }

        /// <summary>
        /// Sends a 5-byte control datagram to the current endpoint, with the port in big-endian
        /// order in the last two bytes. It does not change _port or _sendEndPoint. A send failure
        /// closes the send client but, unlike WriteBytes, does not call DisconnectProcess.
        /// </summary>
        public void SetSendPort(int port)
        {
            // Example: port 5000 (0x1388) with _packetSeq at 9 produces
            // {0x00,0x0A,0x00,0x13,0x88}; any bits above 16 are masked off.
            byte[] buffer = { 0x00, ++_packetSeq, 0x00, (byte)((port & 0xFF00) >> 8), (byte)(port & 0xFF) };
            lock (_writeLockObject)
            {
                if (Connect())
                {
                    try
                    {
                        int res = _sendClient.Send(buffer, buffer.Length, _sendEndPoint);
                        if (buffer.Length == res)
                        {
                            StringBuilder sb = new StringBuilder();
                            foreach (Byte b in buffer)
                            {
                                sb.Append(b.ToString("X2") + " ");
                            }
                            Logger.DebugWriteLine("UDP sending: (Set Port)" + sb.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("WriteBytes Exception: " + ex.Message);
                        if (_sendClient != null)
                        {
                            _sendClient.Close();
                            _sendClient = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// By default, unread payloads are discarded before each write.
        /// </summary>
        public override bool WriteBytes(byte[] buffer, byte commandOptions)
        {
            return (WriteBytes(buffer, commandOptions, true));
        }

        /// <summary>
        /// Returns true only when the whole framed datagram is sent. Every other outcome, including
        /// a null buffer, a failed Connect, an exception or a short send, runs DisconnectProcess
        /// under the lock, so the next call rebuilds the sockets.
        /// </summary>
        public bool WriteBytes(Byte[] buffer, byte commandOptions, bool clearReadBuffer)
        {
            bool success = false;

            lock (_writeLockObject)
            {
                if ((buffer != null) && Connect())
                {
                    try
                    {
                        if (clearReadBuffer)
                        {
                            ClearReadBuffer();
                        }

                        // UDP=====================
                        byte[] udpData = new byte[buffer.Length + OzmoPacketHeader.Length];
                        Array.Copy(OzmoPacketHeader, udpData, OzmoPacketHeader.Length);
                        Array.Copy(buffer, 0, udpData, OzmoPacketHeader.Length, buffer.Length);
                        // Replaces the header's second byte with the next sequence number; each
                        // write therefore uses a new value until the byte wraps.
                        udpData[1] = ++_packetSeq;

                        // Ensures a receive is posted before the request goes out, so a quick
                        // reply is not missed.
                        CheckReceiver();
  
                        if (_sendClient != null)
                        {
                            int cmdLength = _sendClient.Send(udpData, udpData.Length, _sendEndPoint);
                            if (udpData.Length == cmdLength)
                            {
                                Logger.DebugWriteLine("UDP sending packet succesful");
                                success = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("WriteBytes Exception: " + ex.Message);
                        if (_sendClient != null)
                        {
                            _sendClient.Close();
                            _sendClient = null;
                        }
                    }
                }

                if (!success)
                {
                    DisconnectProcess();
                }
            }

            return (success);
        }

        // Events
        public override event DataAvailableHandler DataAvailableEvent
        {
            add
            {
                // Null handlers are ignored. Handlers run on the receive callback or polling
                // thread, not on the thread that subscribed.
                if (value != null)
                {
                    _dataAvailable += value;
                }
            }

            remove
            {
                if (value != null)
                {
                    if (_dataAvailable != null)
                    {
                        _dataAvailable -= value;
                    }
                }
            }
        }
    }
}
