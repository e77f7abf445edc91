/*
 * Maintains one TCP connection to a device over an IPv4 stream socket and exposes it through the
 * DataComm interface. Connect starts an asynchronous connect and a timer thread, which share a
 * lock; whichever finishes first releases the blocked caller. A background receive thread polls
 * the socket, queues each received chunk for ReadBytes and raises DataAvailableEvent after each
 * one. WriteBytes reconnects on demand and tears the whole session down on any failure. A
 * non-immediate Disconnect keeps the socket open and lets a keep-alive thread count idle time
 * until it disconnects, while a separate optional thread sends keep-alive packets about every half
 * second once resumed.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services.Protocol;

namespace FENTETRO.Services.Blaster
{
	/// <summary>
	/// Derived types can supply a working KeepAlive check; the version here reports failure, so an
	/// idle deferred disconnect ends the connection.
	/// </summary>
	public class TCPDataComm : DataComm
	{
        /// <summary>
        /// Milliseconds; also used when ConnectTimeout is set to zero.
        /// </summary>
        protected const int ConnectTimeOutDefault = 4000;
	    /// <summary>
	    /// Idle time in milliseconds the keep-alive thread counts before calling KeepAlive.
	    /// </summary>
	    protected const int DefaultTCPKeepAlive = 7000;
        /// <summary>
        /// Pause in milliseconds between packets sent by the IR keep-alive thread.
        /// </summary>
        const int DefaultIRKeepAlive = 500;
        public const int DefaultTcpPort = 54000;
        /// <summary>
        /// Upper bound in milliseconds that DisconnectProcess waits for worker threads, which is
        /// ten polls of ThreadSleepInterval.
        /// </summary>
        protected const int MaxDisconnectDelay = 1000;
        /// <summary>
        /// Poll period in milliseconds shared by every loop here; the timeout and idle counters
        /// advance by this amount per pass.
        /// </summary>
        protected const int ThreadSleepInterval = 100;

        /// <summary>
        /// Serializes the connect callback with the connect timer so only one of them decides the
        /// outcome.
        /// </summary>
        protected object _connectLockObject = new Object();
        protected int _connectTimeout = ConnectTimeOutDefault;
        protected int _recvBufferSize = 256;
        protected int _tcpKeepAliveMax = DefaultTCPKeepAlive;
        /// <summary>
        /// Gate for the keep-alive thread: it starts signaled, a successful write resets it and a
        /// non-immediate Disconnect sets it.
        /// </summary>
        protected ManualResetEvent _keepAliveManualResetEvent = new ManualResetEvent(true);
        /// <summary>
        /// Guards _recQueue, which the receive thread fills and which ReadBytes, ClearReadBuffer
        /// and DisconnectProcess drain or drop.
        /// </summary>
        protected object _recQueueLock = new Object();
        /// <summary>
        /// Serializes writes, Disconnect and the keep-alive thread's checks so a disconnect cannot
        /// interleave with a send.
        /// </summary>
        protected object _writeLockObject = new object();

        /// <summary>
        /// Set by ConnectedMethod once the callback runs with no pending disconnect; read by
        /// Connect and the timer thread.
        /// </summary>
        protected bool _bConnectResult;
        /// <summary>
        /// Auto-reset event that Connect blocks on; signaled by ConnectedMethod or by the timer on
        /// timeout.
        /// </summary>
        protected AutoResetEvent _connectObject;
        protected Thread _connectTimerThread;
        protected DataAvailableHandler _dataAvailable;
        /// <summary>
        /// Shared stop flag polled by the receive, timer and keep-alive threads; it also marks a
        /// failed connect.
        /// </summary>
        protected bool _disconnectRequest;
        protected IPAddress _ipAddress;
        protected IPEndPoint _ipEndPoint;
        protected string _macAddress;
        protected int _port;
        /// <summary>
        /// Holds byte[] chunks in arrival order; it is null between DisconnectProcess and the next
        /// InitializeSocket.
        /// </summary>
        protected ArrayList _recQueue;
        protected Thread _RecvThread;
        protected Socket _socket;
        /// <summary>
        /// Idle milliseconds counted by the keep-alive thread; zeroed on each successful write and
        /// each received chunk.
        /// </summary>
        protected int _tcpKeepAlive;
        protected Thread _tcpKeepAlivethread;
        /// <summary>
        /// Loop flag for the IR keep-alive thread; cleared by StopIRKeepAliveThread.
        /// </summary>
        private bool _IRKeepAliveWorking = false;
        private ManualResetEvent _IRKeepAliveManualResetEvent;
        private Thread _IRKeepAlivethread;

        /// <summary>
        /// IPAddress.Parse throws on an unparsable address, so construction fails before any socket
        /// exists. No connection is made here; Connect does that.
        /// </summary>
        public TCPDataComm(String ipAddress, string macAddress, int port)
        {
            _address = ipAddress;
            _macAddress = macAddress;
            _ipAddress = IPAddress.Parse(ipAddress);
            _port = port;
            _ipEndPoint = new IPEndPoint(_ipAddress, _port);
            _connectObject = new AutoResetEvent(false);
        }

        /// <summary>
        /// Gets the address of the device. Cannot be set
        /// </summary>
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
	            // Text of the parsed address, which can differ in form from the string given to
	            // the constructor.
	            return _ipAddress.ToString();
	        }
	    }

        /// <summary>
        /// Gets the Datacomm type.  Cannot be set
        /// </summary>
        public override DataCommType CommType
        {
            get
            {
                return (DataCommType.TCP);
            }
        }

        public int ConnectTimeout
        {
            get
            {
                return (_connectTimeout);
            }
            set
            {
                // Zero falls back to 4000 ms. The timer thread counts in 100 ms steps, so 4000
                // allows up to 40 polls; a negative value makes the timer give up at once.
                _connectTimeout = value != 0 ? value : ConnectTimeOutDefault;
            }
        }

	    /// <summary>
        /// Gets the socket connection status.
        /// </summary>
        public override bool IsConnected
        {
            get
            {
                bool retVal = false;
                if (_socket != null)
                {
                    // Socket.Connected reflects the last send or receive, so a peer that has gone
                    // away can still read as connected until I/O fails.
                    retVal = _socket.Connected;
                }
                return (retVal);
            }
       }

        public string MacAddress
        {
            get { return _macAddress; }
            set { _macAddress = value; }
        }

	    /// <summary>
        /// Gets the datacomm name.  Cannot be set
        /// </summary>
        public override string Name
        {
            get
            {
                return ("TCP");
            }
        }

        /// <summary>
        /// Gets the port
        /// </summary>
        public override int Port
        {
            get
            {
                return (_port);
            }
        }

        /// <summary>
        /// Gets and sets the size of the receive buffer
        /// </summary>
        public int RecvBufferSize
        {
            get
            {
                return (_recvBufferSize);
            }
            set
            {
                // Read once when the receive thread starts, so a change affects only threads
                // started after it.
                _recvBufferSize = value;
            }
        }

        /// <summary>
        /// Gets and sets the TCP KeepAlive timeout
        /// </summary>
        public int TCPKeepAliveMAX
        {
            get
            {
                return (_tcpKeepAliveMax);
            }
            set
            {
                // Zero or less disables the idle counter: Disconnect() then disconnects
                // immediately, and receives and writes leave the counter alone.
                _tcpKeepAliveMax = value;
            }
        }

	    /// <summary>
	    /// Clears the read buffer
	    /// </summary>
	    private void ClearReadBuffer()
	    {
	        // Drops unread chunks so a following read sees only data that arrives after the next
	        // send; a null queue is left as is.
	        lock (_recQueueLock)
	        {
	            // synchronize
	            if (_recQueue != null)
	            {
	                _recQueue.Clear();
	            }
	        }
	    }

	    /// <summary>
	    /// Call back for ending connection
	    /// </summary>
	    /// <param name="results"></param>
        private void ConnectedMethod(IAsyncResult results)
        {
            // Runs on BeginConnect completion. Holding the connect lock makes it exclusive with
            // the timer: if the timer has already timed out, _disconnectRequest is set and this
            // callback only releases the waiter.
            lock (_connectLockObject)
            {
                // synchronize
                try
                {
                    if (!_disconnectRequest)
                    {
                        // Marked before the socket check; a failure below is reported through
                        // _disconnectRequest, which Connect also tests.
                        _bConnectResult = true;

                        var socket = results.AsyncState as Socket;
                        // EndConnect is reached only when the socket reports connected; otherwise
                        // the attempt counts as failed.
                        if (socket != null && socket.Connected)
                        {
                            socket.EndConnect(results);
                            _socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, true);
                        }
                        else
                        {
                            _disconnectRequest = true;
                        }
                    }
                }
                catch (Exception exception)
                {
                    Debug.WriteLine(exception.ToString());
                    _disconnectRequest = true;
                }
                finally
                {
                    // Always released, even after an exception, so Connect's WaitOne is not left
                    // blocked on this path.
                    _connectObject.Set();
                }
            }
        }

	    /// <summary>
	    /// Polls every 100 ms until ConnectTimeout elapses, the callback reports, or a disconnect
	    /// is requested. Example: with 4000 ms and no response, after 40 sleeps it flags a
	    /// disconnect and signals Connect, which then tears down the socket.
	    /// </summary>
	    private void ConnectTimerThread()
	    {
	        try
	        {
	            // Wait until time out
	            for (var i = 0; i < _connectTimeout && (_bConnectResult==false) && (_disconnectRequest==false); i += ThreadSleepInterval)
	            {
	                Thread.Sleep(ThreadSleepInterval);
	            }
	        }
	        catch (Exception exception)
	        {
	            Debug.WriteLine(exception.ToString());
	        }
	        finally
	        {
	            // Checked under the connect lock, so a callback arriving at the same moment either
	            // has already set the result or finds the disconnect flag raised.
	            lock (_connectLockObject)
	            {
	                // synchronize
	                if (!_bConnectResult)
	                {
	                    // if connect thread times out, it means it has not received a response.
	                    _disconnectRequest = true;
	                    _connectObject.Set();
	                }
	                // Cleared so DisconnectProcess stops waiting on this thread.
	                _connectTimerThread = null;
	            }
	        }
	    }

	    /// <summary>
	    /// Tears down the whole session. It raises the stop flag and opens the keep-alive gate so a
	    /// blocked keep-alive thread can see the flag. It then waits up to 1000 ms, ten 100 ms
	    /// polls, for the worker threads to clear their own fields.
	    /// </summary>
	    private void DisconnectProcess()
	    {
	        _disconnectRequest = true;
	        _keepAliveManualResetEvent.Set();

	        for (var i = 0; (_tcpKeepAlivethread != null || _connectTimerThread != null || _RecvThread != null) &&
	                        i < MaxDisconnectDelay; i += ThreadSleepInterval)
	        {
	            Thread.Sleep(ThreadSleepInterval);
	        }

	        // Cleared whether or not the threads finished, so the next InitializeSocket starts a
	        // new receive thread.
	        _connectTimerThread = null;
	        _RecvThread = null;
	        _tcpKeepAlivethread = null;

            // Dropping the queue makes ReadBytes return null until a reconnect, and a receive
            // thread still running exits when it finds the queue null.
            lock (_recQueueLock)
	        {
	            if (_recQueue != null)
	            {
	                try
	                {
	                    _recQueue.Clear();
	                    _recQueue = null;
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
	    /// Always replaces the socket with a fresh IPv4 stream socket, closing any previous one
	    /// first. A creation failure is rethrown as a plain Exception, which Connect catches.
	    /// </summary>
	    private void InitializeSocket()
	    {
			// Terminate our socket
			TerminateSocket();

            // Create Socket
            try
            {
                // Create TCP Socket
                _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            }
            catch (Exception socketException)
            {
                Debug.WriteLine("InitializeSocket Exception: " + socketException.Message);
                throw new Exception("Unable to allocate memory in TCPDataComm");
            }

            // Create receive queue and thread
            if (_RecvThread == null)
            {
                try
                {
                    lock(_recQueueLock)
                    {
                        _recQueue = new ArrayList();
                    }

                    _RecvThread = new Thread(RecvThreadMain);
                    // Background, so it does not keep the process alive.
                    _RecvThread.IsBackground = true;
                    _RecvThread.Start();
                }
                catch (Exception socketException)
                {
                    Debug.WriteLine("InitializeSocket Receive Exception: " + socketException.Message);
                }
            }
	    }

	    /// <summary>
	    /// Implements the delayed disconnect started by Disconnect(false). Every 100 ms while the
	    /// gate is open it adds 100 to the idle counter; at the maximum it calls KeepAlive, and a
	    /// false result or a lost socket triggers DisconnectProcess. With the 7000 ms default and
	    /// no traffic, that takes 70 passes.
	    /// </summary>
	    private void TCPKeepAliveThread()
	    {
            // The loop also ends without disconnecting when a successful KeepAlive leaves the
            // counter at or above the maximum.
            while (!_disconnectRequest &&
                   _tcpKeepAlive < _tcpKeepAliveMax)
            {
                Thread.Sleep(ThreadSleepInterval);
                // wait for write to allow
                _keepAliveManualResetEvent.WaitOne();

                // Taken so the counter and socket checks cannot overlap a write or an explicit
                // Disconnect.
                lock (_writeLockObject)
                {
                    // synchronize
                    if (!_disconnectRequest)
                    {
                        _tcpKeepAlive += ThreadSleepInterval;

                        var bKeepAliveFailure = false;
                        if (_tcpKeepAlive >= _tcpKeepAliveMax)
                        {
                            // Unless a derived type overrides KeepAlive, reaching the maximum
                            // always disconnects.
                            if (!KeepAlive())
                            {
                                bKeepAliveFailure = true;
                            }
                        }

                        if (bKeepAliveFailure || _socket == null || !_socket.Connected)
                        {
                            if ((_socket == null) || (_socket.Connected == false))
                            {
                                Logger.DebugWriteLine(" $$$$$$$$ TCPKeepAliveThread : socket is disconnected!!!");
                            }
                            Logger.DebugWriteLine(" $$$$$$$$ TCP KeepAlive Disconnected!");
                            DisconnectProcess();
                            _tcpKeepAlivethread = null;
                            break;
                        }
                    }
                }
            }
            _tcpKeepAlivethread = null;
	    }

	    /// <summary>
	    /// Shuts down both directions, then closes and disposes. Errors are only logged, and
	    /// _socket is nulled in every case, so callers can treat null as no socket.
	    /// </summary>
	    private void TerminateSocket()
	    {
            try
            {
                if (_socket != null)
                {
                    try
                    {
                        _socket.Shutdown (SocketShutdown.Both);
		                _socket.Close();
		                _socket.Dispose();
                    }
                    catch (Exception socketException)
                    {
                        Debug.WriteLine("TerminateSocket Exception: " + socketException.Message);
                    }
                    finally
                    {
                        _socket = null;
                        Logger.DebugWriteLine("+++++++++ TCPDataComm: TerminateSocket - socket is closed!!!");
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("TerminateSocket Exception: " + ex.Message);
            }
	    }
        /// <summary>
        /// Keep alive thread for remote that connect with TCP/IP
        /// </summary>
        private void IRKeepAliveThread()
        {
            try
            {
                // While resumed, this sends one keep-alive packet about every 500 ms;
                // PauseIRKeepAliveThread resets the event so the loop blocks at WaitOne.
                while (_IRKeepAliveWorking)
                {
                    _IRKeepAliveManualResetEvent.WaitOne();

                    // Re-checked after waking because StopIRKeepAliveThread sets the event only to
                    // release this wait.
                    if (!_IRKeepAliveWorking)
                    {
                        break;
                    }

                    // Exceptions from the write are caught inside SendKeepAlivePacket, so a failed
                    // packet does not end this loop.
                    SendKeepAlivePacket();

                    Thread.Sleep(DefaultIRKeepAlive);
                }
            }
            catch (Exception exception)
            {
                Debug.WriteLine(exception.ToString());
            }
            finally
            {
                // Cleared on exit so a later ResumeIRKeepAliveThread starts a new thread.
                _IRKeepAlivethread = null;
            }
        }

        /// <summary>
        /// Send keep alive packet to target remote
        /// </summary>
        private void SendKeepAlivePacket()
        {
            try
            {
                // Builds a fresh keep-alive packet each time and writes its serialized bytes; any
                // exception is logged and swallowed.
                UAPIPacket packet = UAPIPacket.CreateKeepAlivePacket();
                WriteBytes(packet.ToBytes());
            }
            catch (Exception exception)
            {
                Debug.WriteLine(exception.ToString());
            }

        }

        /// <summary>
        /// Start IR keep alive thread to keep the connection even if there's not IR command to send
        /// </summary>
        private void StartIRKeepAliveThread()
        {
            // Only one IR keep-alive thread exists at a time; a call while one exists does
            // nothing.
            if (_IRKeepAlivethread == null)
            {
                _IRKeepAlivethread = new Thread(IRKeepAliveThread);
                _IRKeepAlivethread.IsBackground = true;
                _IRKeepAlivethread.Priority = ThreadPriority.AboveNormal;
                // The flag and event are set up before Start so the new thread never sees them
                // unset. The event starts unsignaled, so the thread waits until
                // ResumeIRKeepAliveThread sets it.
                _IRKeepAliveWorking = true;
                _IRKeepAliveManualResetEvent = new ManualResetEvent(false);
                _IRKeepAliveManualResetEvent.Reset();
                _IRKeepAlivethread.Start();
            }
        }

        /// <summary>
        /// Stop IR Keep Alive Thread
        /// </summary>
        private void StopIRKeepAliveThread()
        {
            if (_IRKeepAlivethread != null)
            {
                // Clearing the flag before setting the event lets the woken thread see it and
                // leave; the thread clears _IRKeepAlivethread itself on exit.
                _IRKeepAliveWorking = false;
                _IRKeepAliveManualResetEvent.Set();
                _IRKeepAliveManualResetEvent.Close();
                _IRKeepAliveManualResetEvent = null;
            }
        }
	
        /// <summary>
        /// Stops the IR keep-alive sender, then disconnects immediately rather than through the
        /// idle timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StopIRKeepAliveThread();
                Disconnect(true);
            }
            base.Dispose(disposing);
        }

	    /// <summary>
	    /// Hook for the idle check, where true keeps the connection open. This version always
	    /// reports failure.
	    /// </summary>
	    protected virtual bool KeepAlive()
	    {
	        return (false);
	    }

        /// <summary>
        /// Thread to receive socket data.
        /// </summary>
        protected virtual void RecvThreadMain()
        {
            try
            {
                // One reusable buffer; each chunk is copied out at its exact length before
                // queuing, since the next Receive overwrites it. Example: with 256 bytes and 300
                // available, this can queue chunks of 256 and 44 bytes.
                byte[] data = new byte[_recvBufferSize];

                while (_disconnectRequest == false)
                {

                    // Polls Available instead of blocking in Receive, so the loop notices
                    // _disconnectRequest within about 100 ms.
                    if ((_socket != null) && (_socket.Connected == true) && (_socket.Available > 0))
                    {
                        int dataLength = _socket.Receive(data, SocketFlags.None);
                        if (dataLength > 0)
                        {
                            // copy the buffer
                            var dataX = new byte[dataLength];
                            Array.Copy(data, 0, dataX, 0, dataLength);

                            // add the data into queue
                            lock (_recQueueLock)
                            {
                                // synchronize
                                if (_recQueue == null)
                                {
                                    Logger.DebugWriteLine("TCP RecvThreadMain: Queue is null!!!" + _address);
                                    // A null queue means DisconnectProcess ran, so the thread
                                    // exits.
                                    break;
                                }
                                else
                                {
                                    Logger.DebugWriteLine("TCP RecvThreadMain Add to Queue: " + _address);
                                    _recQueue.Add(dataX);
                                }
                            }

                            if (_dataAvailable != null)
                            {
                                // Raised on this receive thread, outside the queue lock, once per
                                // queued chunk.
                                _dataAvailable.Invoke(this);
                            }

                            // reset timer
                            if (_tcpKeepAliveMax > 0)
                            {
                                // Incoming data counts as activity and restarts the idle count.
                                _tcpKeepAlive = 0;
                            }
                        }
                    }
                    else
                    {
                        Thread.Sleep(ThreadSleepInterval);
                    }
                }
            }
            catch (Exception exception)
            {
                Debug.WriteLine("RecvThreadMain: " + exception.Message);
            }
			
            // Reached after a normal exit or a caught exception; it tells DisconnectProcess and
            // InitializeSocket that the thread is gone.
            _RecvThread = null;
        }

        #region DataComm Members

        /// <summary>
        /// Reuses a connected socket. Otherwise it rebuilds the socket and receive thread, starts
        /// the timeout thread and BeginConnect, and blocks until either one signals. Clearing
        /// _disconnectRequest first also re-arms the worker loops.
        /// </summary>
        public override bool Connect()
        {
            try
            {
                _bConnectResult = false;
                _disconnectRequest = false;

                // Reconnect
                if ((_socket == null) || (_socket.Connected == false) || (_port != _ipEndPoint.Port))
                {
                    // Initialize Socket
                    InitializeSocket();
                    // Clears a leftover signal from an earlier attempt, such as a late callback
                    // after a timeout, so WaitOne waits for this attempt.
                    _connectObject.Reset();
                    _connectTimerThread = new Thread(ConnectTimerThread);
                    _connectTimerThread.Start();

	                _socket.BeginConnect(_ipEndPoint, ConnectedMethod, _socket);
					_connectObject.WaitOne();

                    // The callback sets _bConnectResult even when the connect failed, so the
                    // disconnect flag must be checked too.
                    if (!_bConnectResult || (_disconnectRequest == true))
                    {
                        _bConnectResult = false;
                        TerminateSocket();
                    }
	            }
	            else
				{
					// we're already connected
					_bConnectResult = true;
				}
            }
            catch
            {
                // Any failure, including the exception InitializeSocket throws, raises the stop
                // flag for the timer and receive loops.
                _disconnectRequest = true;
            }

            return (_bConnectResult);
        }

        /// <summary>
        /// Immediate mode tears down now. Otherwise the socket stays open: the keep-alive gate is
        /// opened and, if idle tracking is enabled, a lowest-priority thread starts counting toward
        /// the disconnect; a later successful write pauses it again.
        /// </summary>
        public override void Disconnect(bool immediateDisconnect)
        {
            lock (_writeLockObject)
            {
                if (immediateDisconnect)
                {
                    DisconnectProcess();
                }
                else
                {
                    _keepAliveManualResetEvent.Set();

                    if (_tcpKeepAliveMax > 0 && _tcpKeepAlivethread == null)
                    {
                        _tcpKeepAlivethread = new Thread(TCPKeepAliveThread)
                                             {
                                                 Priority = ThreadPriority.Lowest
                                             };
                        _tcpKeepAlivethread.Start();
                    }
                }
            }
        }

        public override void Disconnect()
        {
            // A keep-alive maximum of zero or less means there is no idle timer, so the disconnect
            // must be immediate.
            Disconnect(_tcpKeepAliveMax <= 0);
        }

        /// <summary>
        /// Returns the oldest non-empty chunk, discarding null or empty entries on the way, or
        /// returns null when there is none. Example: the queue [empty, {1,2}, {3}] returns {1,2}
        /// and leaves {3}. Each call yields one received chunk, not a framed message.
        /// </summary>
        public override byte[] ReadBytes()
        {
            byte[] data = null;

            try
            {
                lock(_recQueueLock)
                {
                    if (_recQueue != null)
                    {
                        // get next packet
                        var bFoundPacket = true;
                        while (_recQueue.Count > 0 && bFoundPacket)
                        {
                            data = _recQueue[0] as byte[];
                            _recQueue.RemoveAt(0);
                            // The flag stays true while the entry just taken is null or empty, so
                            // the loop keeps searching.
                            bFoundPacket = (data == null || data.Length == 0);
                        }

                        // if there's nothing in the queue
                        if (bFoundPacket)
                        {
                            data = null;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Debug.WriteLine("ReadBytes Exception: " + exception.Message);
                // An exception here also closes and drops the socket.
                _socket.Close();
                _socket = null;
            }
            return (data);
        }

        public override bool WriteBytes(byte[] buffer, byte commandOptions)
        {
            // Clears unread received data before each send by default.
            return WriteBytes(buffer, commandOptions, true);
        }

	    public bool WriteBytes(byte[] buffer, byte commandOptions, bool clearReadBuffer)
        {
            var bRetVal = false;
            lock (_writeLockObject)
            {
                // Connect() reuses the current connection or opens a new one; a null buffer or
                // failed connect falls through to the teardown below.
                if (buffer != null && Connect())
                {
                    try
                    {
                        if (clearReadBuffer)
					        ClearReadBuffer();

                        // Counts as success only when Send reports every byte as sent.
                        if (buffer.Length == _socket.Send(buffer, 0, buffer.Length, SocketFlags.None))
                        {
                            bRetVal = true;
                        }

                        var i = 0;
                        _socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, i);
                    }
                    catch (Exception exception)
                    {
                        Debug.WriteLine("WriteBytes Exception: " + exception.Message);
                    }
                }

                if (!bRetVal)
                {
                    // Any failed write ends the whole session, including the receive thread and
                    // queued data.
                    DisconnectProcess();
                }
                else
                {
                    if (_tcpKeepAliveMax > 0)
                    {
                        // Closing the gate pauses the idle thread and the counter restarts, so
                        // another Disconnect(false) is needed to resume the countdown.
                        _keepAliveManualResetEvent.Reset();
                        _tcpKeepAlive = 0;
                    }
                }
            }
            return (bRetVal);
        }
        public void PauseIRKeepAliveThread()
        {
            // Does nothing before the thread has been started; once started, the thread blocks at
            // its next WaitOne.
            if (_IRKeepAliveManualResetEvent != null)
            {
                _IRKeepAliveManualResetEvent.Reset();
            }
        }
        public void ResumeIRKeepAliveThread()
        {
            // Starts the thread on first use, then opens its event so packets begin.
            StartIRKeepAliveThread();

            if (_IRKeepAliveManualResetEvent != null)
            {
                _IRKeepAliveManualResetEvent.Set();
            }
        }
        public override event DataAvailableHandler DataAvailableEvent
        {
            add
            {
                // Null handlers are ignored; handlers run on the receive thread.
                if (value != null)
                {
                    _dataAvailable += value;
                }
            }
            remove
            {
                if (value != null)
                {
                    _dataAvailable -= value;
                }
            }
        }
	    #endregion
	}
}
