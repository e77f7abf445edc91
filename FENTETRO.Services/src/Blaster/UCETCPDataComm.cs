/*
 * Receives packets from a UCE box over TCP and sends keep-alives to it. RecvThreadMain splits the
 * byte stream into QS2 packets by reading the PayloadSize from each 8-byte header. When a packet
 * arrives short, it keeps reading until the packet is complete or a time limit passes. Bytes read
 * past the end of a packet are carried into nextPacket and handled on the next pass. Each finished
 * frame is added to _recQueue under _recQueueLock, and then _dataAvailable is raised. KeepAlive
 * sends a prebuilt send-key packet.
 */
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services.Blaster.UCE;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace FENTETRO.Services.Blaster
{
    public class UCETCPDataComm : TCPDataComm
    {
        /// <summary>
        /// This is the most ms the thread waits for a missing payload, counted from when the header
        /// arrived. After that, the partial frame is queued as it is.
        /// </summary>
        private const int PacketRecvInterval = 500;
        private byte[] _keepAlivePacket;

        public UCETCPDataComm(string ipAddress, string macAddress, int port)
            : base(ipAddress, macAddress, port)
        {
            // The keep-alive is a send-key command for key code 255, built once here and reused on
            // every KeepAlive call.
            _keepAlivePacket = UCECommandManager.CreateSenKeyCommand(255);
            _tcpKeepAliveMax = DefaultTCPKeepAlive;
        }

        /// <summary>
        /// Sets _keepAliveManualResetEvent only when the write succeeds. Returns the write result,
        /// so a failed write leaves the event unset.
        /// </summary>
        protected override bool KeepAlive()
        {
            bool ret = this.WriteBytes(_keepAlivePacket);
            if (ret)
                _keepAliveManualResetEvent.Set();
            return ret;
        }

        protected override void RecvThreadMain()
        {
            try
            {
                byte[] recvBytes = new byte[this._recvBufferSize];
                // Bytes read past the end of a packet: the next pass takes them as its read.
                byte[] nextPacket = null;

                while (!_disconnectRequest)
                {
                    // Leftover bytes from the previous packet are handled before the socket is
                    // read again. With neither leftover bytes nor available data, the thread
                    // sleeps 100 ms and polls again.
                    if (nextPacket != null || (_socket != null && _socket.Connected && _socket.Available > 0))
                    {
                        int receivedLength = nextPacket != null ? nextPacket.Length : _socket.Receive(recvBytes);
                        if (nextPacket != null)
                        {
                            // A leftover part is never longer than one read into recvBytes, so it
                            // always fits in that buffer.
                            Array.Copy(nextPacket, recvBytes, receivedLength);
                            nextPacket = null;
                        }
                        if (receivedLength > 0)
                        {
                            // Any received data resets the keep-alive counter and event, so
                            // keep-alives go out only while the link is idle.
                            if (_tcpKeepAliveMax > 0)
                            {
                                _keepAliveManualResetEvent.Reset();
                                _tcpKeepAlive = 0;
                            }

                            byte[] dataFrame = new byte[receivedLength];
                            Array.Copy(recvBytes, 0, dataFrame, 0, receivedLength);

                            // A read shorter than the 8-byte header is queued as it is, without
                            // parsing. Frames with a zero PayloadSize are also queued unchanged.
                            if (receivedLength >= 8)
                            {
                                QS2Packet packet = QS2Packet.CreateQS2Packet(dataFrame);
                                if (packet.PayloadSize > 0)
                                {
                                    // For example, if PayloadSize is 20 and 12 bytes were read,
                                    // the packet needs 28 bytes and 16 are still missing.
                                    if (receivedLength < 8 + packet.PayloadSize) //payload not arrived.
                                    {
                                        List<byte> lstMissingPayload = new List<byte>();
                                        int expectedPayloadSize = 8 + packet.PayloadSize - receivedLength;
                                        int lastReceivedTime = Environment.TickCount;
                                        while (!_disconnectRequest)
                                        {
                                            // When time runs out, the header and whatever payload
                                            // did arrive are queued together as one short frame.
                                            if (Math.Abs(Environment.TickCount - lastReceivedTime) > PacketRecvInterval)
                                            {
                                                Logger.DebugWriteLine("##### TCP RecvThreadMain: Expected UCE packet size = " + (8 + packet.PayloadSize) + " only received = " + receivedLength);
                                                List<byte> lstPartial = new List<byte>(dataFrame);
                                                lstPartial.AddRange(lstMissingPayload);
                                                dataFrame = lstPartial.ToArray();
                                                break;
                                            }

                                            if (_socket != null && _socket.Connected && _socket.Available > 0)
                                            {
                                                receivedLength = _socket.Receive(recvBytes);
                                                if (receivedLength > 0)
                                                {
                                                    byte[] tmp = new byte[receivedLength];
                                                    Array.Copy(recvBytes, 0, tmp, 0, receivedLength);
                                                    lstMissingPayload.AddRange(tmp);

                                                    expectedPayloadSize -= receivedLength;
                                                    // Goes below zero when a read brings bytes past
                                                    // this packet; those extra bytes are split off as
                                                    // the start of the next packet.
                                                    if (expectedPayloadSize <= 0)
                                                    {
                                                        // For example, if 16 bytes were missing and a read
                                                        // returns 20, expectedPayloadSize becomes -4. The
                                                        // frame then gets the first 16 of those bytes, and
                                                        // the last 4 become nextPacket.
                                                        int extra = -expectedPayloadSize;
                                                        tmp = new byte[lstMissingPayload.Count - extra + dataFrame.Length];
                                                        Array.Copy(dataFrame, 0, tmp, 0, dataFrame.Length);
                                                        Array.Copy(lstMissingPayload.ToArray(), 0, tmp, dataFrame.Length, lstMissingPayload.Count - extra);
                                                        if (extra > 0)
                                                            nextPacket = lstMissingPayload.GetRange(lstMissingPayload.Count - extra, extra).ToArray();
                                                        dataFrame = tmp;
                                                        Logger.DebugWriteLine("##### TCP RecvThreadMain: QS2 packet delayed : " + (Environment.TickCount - lastReceivedTime) + "ms");
                                                        break;
                                                    }
                                                }
                                            }
                                            Thread.Sleep(10);
                                        }
                                    }
                                    else if (receivedLength > 8 + packet.PayloadSize)
                                    {
                                        // For example, if 30 bytes arrive with PayloadSize 10, the
                                        // frame is cut to 18 bytes and the remaining 12 are
                                        // handled on the next pass.
                                        nextPacket = new byte[receivedLength - 8 - packet.PayloadSize];
                                        Array.Copy(dataFrame, 8 + packet.PayloadSize, nextPacket, 0, nextPacket.Length);
                                        Array.Resize(ref dataFrame, 8 + packet.PayloadSize);
                                    }
                                }
                            }

                            lock (_recQueueLock)
                            {
                                // A null queue ends the receive loop.
                                if (_recQueue == null)
                                {
                                    break;
                                }
                                StringBuilder sb = new StringBuilder();
                                foreach (byte by in dataFrame)
                                {
                                    sb.Append(by.ToString("X2") + " ");
                                }
                                Logger.DebugWriteLine("TCP RecvThreadMain: " + sb.ToString());
                                _recQueue.Add(dataFrame);
                            }
                            // The event is raised after the lock is released, so threads waiting
                            // on _recQueueLock are not held up while the handler runs.
                            if (_dataAvailable != null)
                            {
                                _dataAvailable(this);
                            }

                        }
                    }
                    else
                    {
                        Thread.Sleep(100);
                    }
                }
            }
            catch (Exception exp)
            {
                Debug.WriteLine("RecvThreadMain: " + exp.Message);
            }
            // Clearing _RecvThread marks the thread as ended, whether the loop stopped normally or
            // through an exception.
            _RecvThread = null;
        }
    }
}
