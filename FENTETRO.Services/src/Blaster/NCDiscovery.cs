using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using FENTETRO.Services.Managers;

namespace FENTETRO.Services.Blaster
{
    /// <summary>
    /// NCDiscovery
    /// </summary>
    public class NCDiscovery : IDisposable
    {
        private const string DEBUG_PREFIX = "EX: [NCDiscovery] ";
        private const int DEF_MULTICAST_TIME_TO_LIVE = 4;
        private const int DEF_SOCKET_BUFFER_SIZE = 16384;
        /// <summary>
        /// Bit flags that combine with OR: REPORT_SEARCHES (1) | REPORT_SEARCH_RESPONSES (2) gives
        /// 3.
        /// </summary>
        public const int REPORT_ALL = REPORT_SEARCHES | REPORT_SEARCH_RESPONSES;
        public const int REPORT_NOTHING = 0;
        public const int REPORT_SEARCHES = 1;
        public const int REPORT_SEARCH_RESPONSES = 2;
        private const int UDP_PORT = 58888;
        public const string DefaultGroupAddress = "239.255.255.123";
        /// <summary>Where the search goes and the port it listens on (settings; the code's group is
        /// DefaultGroupAddress:58888, here the LocalServers bridge on 127.0.0.2).</summary>
        public static string DiscoveryAddress { get; set; } = "127.0.0.2";
        public static int DiscoveryPort { get; set; } = UDP_PORT;
        private IPAddress _addNC;
        private byte[] _bufRecv;
        private byte[] _bufSend;
        private IPEndPoint _epRecvNC;
        private EndPoint _epRecvOrig;
        private EndPoint _epSendOrig;
        private AutoResetEvent _newPacketArrived;
        private Queue _newPacketsQueue;
        private NCPacketEventHandler _ncPacketEvent;
        private Thread _packetProcessingThread;
        private AsyncCallback _recvCallback;
        private bool _requestStopPacketProcessingThread;
        private AsyncCallback _sendCallback;
        private int _socketPortNum;
        private Socket _sockRecvNC;
        private Socket _sockSendNC;
        private int _multicastTimeToLive = DEF_MULTICAST_TIME_TO_LIVE;
        private int _socketBufferSize = DEF_SOCKET_BUFFER_SIZE;
        /// <summary>
        /// SocketsOpen joins this address as a multicast group; for a unicast address (a bridge
        /// itself) the join fails, which is caught, and the search goes to that address alone.
        /// </summary>
        private string _udpHostAddress = DiscoveryAddress;

        /// <summary>
        /// Nevo Central proxy discovery class constructor.
        /// </summary>
        public NCDiscovery()
        {
            this.Init();
        }

        /// <summary>
        /// Nevo Central proxy discovery class constructor.
        /// </summary>
        /// <param name="portNum">The port number.</param>
        public NCDiscovery(int portNum)
        {
            _socketPortNum = portNum;
            this.Init();
        }

        /// <summary>
        /// Nevo Central proxy discovery class destructor.
        /// </summary>
        ~NCDiscovery()
        {
            this.Dispose();
        }

        /// <summary>
        /// New Nevo Central packet event.
        /// </summary>
        public event NCPacketEventHandler NCPacketEvent
        {
            add
            {
                // Null handlers are ignored, so subscribing or unsubscribing null never changes
                // the handler list.
                if (value != null)
                {
                    _ncPacketEvent += value;
                }
            }
            remove
            {
                if (value != null)
                {
                    _ncPacketEvent -= value;
                }
            }
        }

        public int MulticastTimeToLive
        {
            get
            {
                return _multicastTimeToLive;
            }
            set
            {
                _multicastTimeToLive = value;
            }
        }

        public int SocketBufferSize
        {
            get
            {
                return _socketBufferSize;
            }
            set
            {
                _socketBufferSize = value;
            }
        }

        /// <summary>
        /// Gets UDP IP address.
        /// </summary>
        public IPAddress UDPIPAddress
        {
            get
            {
                return _addNC;
            }
        }

        /// <summary>
        /// Gets UDP port nunmer.
        /// </summary>
        public int UDPPort
        {
            get
            {
                return DiscoveryPort;
            }
        }

        /// <summary>
        /// Dequeue NC packet.
        /// </summary>
        /// <returns>A Nevo Central packet.</returns>
        private NCPacket DequeueNCPacket()
        {
            NCPacket packet = null;
            try
            {
                // Packets are enqueued on socket callback threads and dequeued on the processing
                // thread, so both sides lock the same SyncRoot.
                lock (_newPacketsQueue.SyncRoot)
                {
                    if (_newPacketsQueue.Count > 0)
                    {
                        packet = (NCPacket)_newPacketsQueue.Dequeue();
                    }
                }
            }
            catch (Exception exc)
            {
            }
            return packet;
        }

        /// <summary>
        /// Queue NC packet.
        /// </summary>
        /// <param name="packet">A Nevo Central packet.</param>
        private void EnqueueNCPacket(NCPacket packet)
        {
            try
            {
                if (packet != null)
                {
                    lock (_newPacketsQueue.SyncRoot)
                    {
                        _newPacketsQueue.Enqueue(packet);
                    }
                }
                // Set is called even when packet is null; Stop relies on this to wake the
                // processing thread without queuing anything.
                _newPacketArrived.Set();
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Initialize (private) the Nevo Central proxy discovery resources.
        /// </summary>
        private void Init()
        {
            _newPacketsQueue = new Queue();
            _newPacketArrived = new AutoResetEvent(false);
        }

        /// <summary>
        /// Processing Nevo Central packets thread.
        /// </summary>
        private void ProcessNewPacketsThreadMain()
        {
            Logger.DebugWriteLine("ProcessNewPacketsThreadMain: Starting");
            try
            {
                while (!_requestStopPacketProcessingThread)
                {
                    bool gotPacket = true;
                    NCPacket packet = null;
                    while (gotPacket)
                    {
                        packet = this.DequeueNCPacket();
                        if (packet != null)
                        {
                            this.ProcessPacket(packet);
                            packet = null;
                        }
                        else
                        {
                            gotPacket = false;
                        }
                    }
                    // Waiting happens only after the queue is drained. Because this is an
                    // AutoResetEvent, a Set that arrives while draining leaves the event signaled,
                    // so the next WaitOne returns at once and no queued packet is left behind.
                    _newPacketArrived.WaitOne();
                }
            }
            catch (Exception exc)
            {
            }
            Logger.DebugWriteLine("ProcessNewPacketsThreadMain: Ending");
        }

        /// <summary>
        /// Process Nevo Central packet.
        /// </summary>
        /// <param name="packet">A Nevo Central packet.</param>
        private void ProcessPacket(NCPacket packet)
        {
            // Packets without a sender address are never delivered; packets built by the receive
            // path always have one.
            if ((packet != null) && (packet.ReceivedFromAddress != null))
            {
                try
                {
                    if (_ncPacketEvent != null)
                    {
                        _ncPacketEvent(this, packet);
                    }
                }
                catch (Exception exc)
                {
                }
            }
        }

        /// <summary>
        /// Send Nevo Central packet bytes to NC/NB.
        /// </summary>
        /// <param name="bytes">Packet bytes.</param>
        /// <param name="clientInfo">Client IP Address Information.</param>
        /// <returns>Returns true for success, false otherwise.</returns>
        private bool SendPacket(byte[] bytes, ClientInfo clientInfo)
        {
            bool result = false;
            if ((bytes != null) && (clientInfo != null) && (_sockSendNC != null))
            {
                try
                {
                    // The target is the address and port in clientInfo; the multicast group is
                    // used only if clientInfo holds it.
                    EndPoint ep = new IPEndPoint(clientInfo.IPAddress, clientInfo.Port);
                    // Counts as success only if the whole datagram was sent.
                    if (_sockSendNC.SendTo(bytes, ep) == bytes.Length)
                    {
                        result = true;
                    }
                }
                catch (Exception exc)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Listen for data on the socket.
        /// </summary>
        /// <param name="theSocket">A socket.</param>
        private void SocketListen(Socket theSocket)
        {
            // A null argument is never equal to a non-null field, and the null check stops a call
            // on a socket that is already closed.
            if (theSocket == _sockSendNC && _sockSendNC != null)
            {
                try
                {
                    // _epSendOrig is passed by ref and holds the sender's address when the receive
                    // completes.
                    _sockSendNC.BeginReceiveFrom(_bufSend, 0, _bufSend.Length, SocketFlags.None, ref _epSendOrig, _sendCallback, _sockSendNC);
                }
                catch (Exception exc)
                {
                }
            }
            else if (theSocket == _sockRecvNC && _sockRecvNC != null)
            {
                try
                {
                    _sockRecvNC.BeginReceiveFrom(_bufRecv, 0, _bufRecv.Length, SocketFlags.None, ref _epRecvOrig, _recvCallback, _sockRecvNC);
                }
                catch (Exception exc)
                {
                }
            }
        }

        /// <summary>
        /// Wait for data from the receive socket.
        /// </summary>
        /// <param name="asyn">The async result.</param>
        private void SocketOnDataReceived(IAsyncResult asyn)
        {
            try
            {
                Socket sockUnit = (Socket)asyn.AsyncState;
                int bytesRead = 0;
                NCPacket packet;
                // Both sockets share this callback; AsyncState tells them apart and selects the
                // matching buffer and sender endpoint.
                if (sockUnit == _sockSendNC && _sockSendNC != null)
                {
                    bytesRead = sockUnit.EndReceiveFrom(asyn, ref _epSendOrig);
                    packet = new NCPacket(Encoding.ASCII.GetString(_bufSend, 0, bytesRead));
                    IPEndPoint ep = (IPEndPoint)_epSendOrig;
                    packet.ReceivedFromAddress = ep.Address;
                    packet.ReceivedFromPort = ep.Port;
                    EnqueueNCPacket(packet);
                    // Re-arm only after the data is copied out of _bufSend, since each socket
                    // reuses one buffer and one endpoint field and must have at most one receive
                    // pending. If EndReceiveFrom throws, this is skipped; a SocketException re-arms
                    // the socket below, while a closed socket stops listening.
                    SocketListen(_sockSendNC);
                }
                else if (sockUnit == _sockRecvNC && _sockRecvNC != null)
                {
                    bytesRead = sockUnit.EndReceiveFrom(asyn, ref _epRecvOrig);
                    packet = new NCPacket(Encoding.ASCII.GetString(_bufRecv, 0, bytesRead));
                    IPEndPoint ep = (IPEndPoint)_epRecvOrig;
                    packet.ReceivedFromAddress = ep.Address;
                    packet.ReceivedFromPort = ep.Port;
                    EnqueueNCPacket(packet);
                    SocketListen(_sockRecvNC);
                }
            }
            catch (SocketException exc)
            {
                // A transient receive error must not end listening on the socket.
                SocketListen((Socket)asyn.AsyncState);
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Close sockets sockSend and sockRecv.
        /// </summary>
        private void SocketsClose()
        {
            if (_sockSendNC != null)
            {
                try
                {
                    _sockSendNC.Close();
                }
                finally
                {
                    _sockSendNC = null;
                }
            }
            if (_sockRecvNC != null)
            {
                try
                {
                    _sockRecvNC.Close();
                }
                finally
                {
                    _sockRecvNC = null;
                }
            }
        }

        /// <summary>
        /// Allocate resources and begin listening for socket data.
        /// </summary>
        private void SocketsListenStart()
        {
            // SocketBufferSize is read only here, so changing it takes effect on the next Start.
            _bufSend = new byte[SocketBufferSize];
            _bufRecv = new byte[SocketBufferSize];
            // Placeholders of the right address family; EndReceiveFrom overwrites them with each
            // sender's endpoint.
            _epSendOrig = new IPEndPoint(IPAddress.Any, 0);
            _epRecvOrig = new IPEndPoint(IPAddress.Any, 0);
            if (_sendCallback == null)
            {
                _sendCallback = new AsyncCallback(this.SocketOnDataReceived);
            }
            if (_recvCallback == null)
            {
                _recvCallback = new AsyncCallback(this.SocketOnDataReceived);
            }
            SocketListen(_sockSendNC);
            SocketListen(_sockRecvNC);
        }

        /// <summary>
        /// Stop async callbacks for sockSend and sockRecv sockets and deallocate receive buffers.
        /// </summary>
        private void SocketsListenStop()
        {
            _sendCallback = null;
            _recvCallback = null;
            _bufRecv = null;
            _bufSend = null;
        }

        /// <summary>
        /// Create and open the sockSend and sockRecv UDP sockets.
        /// </summary>
        private void SocketsOpen()
        {
            _addNC = IPAddress.Parse(_udpHostAddress);
            _sockSendNC = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                // ReuseAddress must be set before Bind to let other sockets share the same local
                // port.
                _sockSendNC.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
            }
            catch (Exception exc)
            {
            }

            IPAddress ipAddr = NevoWiFiManager.GetLocalIPAddress();
            // With the parameterless constructor _socketPortNum stays 0, so the OS picks a free
            // port. Replies sent to that port arrive on this socket, which is why it is also
            // listened on.
            EndPoint ep = new IPEndPoint(ipAddr, _socketPortNum);
            try
            {
                _sockSendNC.Bind(ep);
            }
            catch (Exception exc)
            {
            }
            try
            {
                _sockSendNC.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(_addNC));
                // MulticastTimeToLive is applied only when the sockets open; each router hop
                // decrements the TTL, so 4 lets a packet cross at most four hops.
                _sockSendNC.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, this.MulticastTimeToLive);
            }
            catch (Exception exc)
            {
            }

            _sockRecvNC = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                _sockRecvNC.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
            }
            catch (Exception exc)
            {
            }
            // The receive socket binds the DiscoveryPort setting (58888 by default) on the local
            // address, whatever port was passed to the constructor.
            _epRecvNC = new IPEndPoint(ipAddr, DiscoveryPort);
            try
            {
                _sockRecvNC.Bind(_epRecvNC);
            }
            catch (Exception exc)
            {
            }
            try
            {
                // This membership names the local interface explicitly, while the send socket's
                // membership leaves the interface choice to the OS.
                _sockRecvNC.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(_addNC, ipAddr));
            }
            catch (Exception exc)
            {
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Dispose method of the Nevo Central Discovery class.
        /// </summary>
		public void Dispose()
		{
			this.Stop();
			// Stop has already run, so the finalizer is suppressed to keep it from running Stop
			// again.
			GC.SuppressFinalize(this);
		}

		#endregion

		
		/// <summary>
		/// Send a Nevo Central network discovery packet.
		/// </summary>
		/// <param name="clientInfo">Client IP Address Information.</param>
		/// <returns>Returns true for success; false otherwise.</returns>
		public bool SendDiscovery(ClientInfo clientInfo)
		{
			bool result = false;
			if (clientInfo != null)
			{
				// Format packet into bytes.
				NCPacket packet = new NCPacket();				
				packet.Request = "SEARCH UEIBLASTER";				
				packet["NID"] = clientInfo.NevoId;
                packet["MACAddress"] = clientInfo.MAC;
                packet["Platform"] = clientInfo.Platform;
				// Send bytes.
				if (SendPacket(packet.GetBytes(), clientInfo))
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Start the Nevo Central discovery component.
		/// </summary>
		/// <returns>Returns true for success; false otherwise.</returns>
		public bool Start()
		{
			bool result = true;
			// Drops packets left over from an earlier run so they are not delivered to subscribers
			// again.
			_newPacketsQueue.Clear();
			_packetProcessingThread = new Thread(new ThreadStart(this.ProcessNewPacketsThreadMain));
			// Reset the stop flag before the thread starts; after an earlier Stop it is still
			// true, and the new thread would exit at once.
			_requestStopPacketProcessingThread = false;
			// The consumer thread runs before the sockets open, so packets that arrive right after
			// the first receive is posted have someone to process them.
			_packetProcessingThread.Start();
			
			this.SocketsOpen();
			this.SocketsListenStart();
			// Replies come to the receive socket's port: when another socket holds that port, no
			// reply can arrive, so the discovery stops and reports failure.
			result = _sockRecvNC.IsBound;
			if (!result)
				this.Stop();
			return result;
		}

		/// <summary>
		/// Stop the Nevo Central discovery component.
		/// </summary>
		/// <returns>Returns true for success; false otherwise.</returns>
		public bool Stop()
		{
			bool result = true;
			// The flag must be set before the wake-up below, so the processing thread sees it as
			// soon as WaitOne returns and leaves its loop instead of waiting again.
			_requestStopPacketProcessingThread = true;
			this.EnqueueNCPacket(null); // This will wake-up the processing packets thread when in "wait" state.
			this.SocketsListenStop();
			this.SocketsClose();
			return result;
		}
	}
}
