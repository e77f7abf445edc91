/*
 * Drives a remote blaster through an IDataComm by exchanging UAPI packets. SetDataComm attaches a
 * new UAPI reader. Its packet event feeds HandleUAPIPacket, which stores the latest packet under
 * _objLockPacket and signals _dataReady. WaitForReply waits on that signal and returns the stored
 * payload, and ReadData resets the signal first. Commands are built by CreateBlasterCommand or the
 * UAPIPacket helpers. Blast drops any stored reply unless told to keep it. WriteData sends in one
 * write once the remote has answered with a status response, and otherwise sends spaced fragments.
 * ValidateRemote runs from SetDataComm and decides that send mode and the virtual remote ports.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services.Protocol;

namespace FENTETRO.Services.Blaster
{
    /// <summary>
    /// Overrides the base blaster's command building, sending and reply handling, and sets IsValid
    /// from ValidateRemote whenever SetDataComm receives a different data comm.
    /// </summary>
    public class MiniQSBlaster : FENTETROBlaster
    {
        /// <summary>
        /// Timeout argument given to ExecuteCommandWithOptions for the replies that carry data or
        /// remote info: GetKeyMap, ListAllUpgradeCodes, ValidateRemote and the wake-up step of
        /// StopIR.
        /// </summary>
        private const UInt16 LongResponseTimeout = 2000;
        /// <summary>
        /// Shorter timeout, used only by WakeUp.
        /// </summary>
        private const UInt16 ResponseTimeout = 500;
        /// <summary>
        /// Handed to the base class through WaitForBlasterTimeout.
        /// </summary>
        private const UInt16 SendKeyTimeout = 1000;
        /// <summary>
        /// Pause between consecutive fragments in WriteData; n fragments add n - 1 pauses, so 4
        /// fragments spend 900 ms sleeping.
        /// </summary>
        private const int SendPacketInterval = 300; // milliseconds

        private const int TotalModeKeys = 10;

        /// <summary>
        /// Maps a device type byte to a mode key; a type that is not listed, such as 5, makes
        /// GetModeKey return 0.
        /// </summary>
        private Dictionary<byte, byte> _ModeKeyTable;

        private object _objLockPacket = new object(); // the base constructor calls SetDataComm, which sends, before this constructor runs
        /// <summary>
        /// Replaced on each SetDataComm change; HandleUAPIPacket, subscribed to its
        /// UAPIPacketEvent, is the only writer of a non-null _uapiPacket.
        /// </summary>
        private UAPI _UAPI;
        /// <summary>
        /// Latest received packet, read by WaitForReply and ValidateRemote; a newer packet
        /// overwrites one not yet read, and Blast nulls it before a command unless
        /// KeepPreviousReply is given.
        /// </summary>
        private UAPIPacket _uapiPacket;
        /// <summary>
        /// Set by ValidateRemote from a status response and stays 0 until one arrives.
        /// </summary>
        private int _virtualRemoteCount;
        /// <summary>
        /// Null until ValidateRemote reads at least one port; a later response that reports none
        /// leaves the earlier array in place.
        /// </summary>
        private int[] _virtualRemotePorts;

        public MiniQSBlaster(IDataComm dataComm)
            : base(dataComm)
        {
            _ModeKeyTable = new Dictionary<byte, byte>
            {
                {0, 1},         //TV
                {1, 2},         //VCR
                {2, 2},         //DVD/VCR                                      
                {3, 2},         //OTT                                      
                {4, 3},         //CBL/SAT
                {6, 3},         //DVB                                      
                {7, 4},         //STB
                {8, 4},         //IPTV                                      
                {9, 4},         //DMA                                      
                {10, 4}         //HTPC                                      
            };

            _objLockPacket = new object();
        }

        protected override int WaitForBlasterTimeout { get { return SendKeyTimeout; } }

        public int VirtualRemoteCount { get { return _virtualRemoteCount; } }

        public int[] VirtualRemotePorts { get { return _virtualRemotePorts; } }

        /// <summary>
        /// TryGetValue leaves key at 0 on a miss, so unknown device types map to 0.
        /// </summary>
        private byte GetModeKey(byte deviceType)
        {
            byte key = 0;
            _ModeKeyTable.TryGetValue(deviceType, out key);
            return key;
        }

        /// <summary>
        /// Runs on whichever thread raises UAPIPacketEvent; the packet is stored under the lock
        /// before _dataReady is set, so a woken waiter finds it in place.
        /// </summary>
        private void HandleUAPIPacket(UAPIPacket packet)
        {
            lock (_objLockPacket)
            {
                _uapiPacket = packet;
            }

            _dataReady.Set();
        }

        /// <summary>
        /// The clear comes before the write, so a reply arriving for this command cannot be wiped
        /// by it; StopIR passes KeepPreviousReply to keep a reply that is already stored.
        /// </summary>
        protected override bool Blast(List<byte> cmd, byte commandOptions)
        {
            Logger.DebugWriteLine("MiniQSBlaster.Blast: " + cmd.Count);
            if (((byte)FENTETROBlaster.CommandOptions.KeepPreviousReply & commandOptions) == 0)
            {
                //also clear _uapiPacket so that it will be read only when the reply of current command comes
                lock (_objLockPacket)
                {
                    if (_uapiPacket != null)
                    {
                        Logger.DebugWriteLine("MiniQSBlaster.Blast: clear _uapiPacket " + _uapiPacket.Payload.Length);
                    }
                    _uapiPacket = null;
                }
            }
            return WriteData(cmd.ToArray());
        }

        /// <summary>
        /// Lays out a two-byte big-endian length, the command byte and the parameters in order,
        /// then wraps them with UAPIPacket.CreateBlasterCommandPacket. The length counts the
        /// command byte and parameters but not itself: command 2 with one two-byte parameter gives
        /// cmdlen 3 and bytes 00 03 02 p0 p1.
        /// </summary>
        protected override List<byte> CreateBlasterCommand(byte command, List<List<byte>> listOfParams)
        {
            short cmdlen = 0;
            List<byte> cmd = new List<byte>();
            for (int i = 0; i < listOfParams.Count; i++)
            {
                // cmdlen is a short; a parameter total that wraps it leaves the array negative or
                // too small, so the allocation or a copy throws and the catch returns an empty
                // list.
                cmdlen += (short)listOfParams[i].Count;
            }
            byte[] commandBytes = null;
            try
            {
                cmdlen += 1;
                commandBytes = new byte[2 + cmdlen];
                int index = 0;
                commandBytes[index++] = (byte)((cmdlen >> 8) & 0xff);
                commandBytes[index++] = (byte)(cmdlen & 0xff);
                commandBytes[index++] = (byte)command;
                for (UInt16 currParam = 0; currParam < listOfParams.Count; currParam++)
                {
                    List<byte> currParamBytes = listOfParams[currParam];
                    Array.Copy(currParamBytes.ToArray(), 0, commandBytes, index, currParamBytes.Count);
                    index += currParamBytes.Count;
                }

                UAPIPacket packet = UAPIPacket.CreateBlasterCommandPacket(commandBytes);
                cmd.AddRange(packet.ToBytes());
            }
            catch (Exception ex) { Debug.WriteLine(ex.ToString()); }

            return cmd;
        }

        /// <summary>
        /// Unhooks the packet handler before base cleanup, so the discarded UAPI no longer updates
        /// _uapiPacket or signals _dataReady.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _UAPI.UAPIPacketEvent -= HandleUAPIPacket;
            _UAPI = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Sends raw bytes through WriteData without the clearing step in Blast, so any stored
        /// reply stays in place.
        /// </summary>
        protected bool SendPacket(byte[] data)
        {
            bool ret = WriteData(data);

            return ret;
        }

        /// <summary>
        /// With _supportSendIR set, the bytes go out in one WriteBytes call. Otherwise they are
        /// wrapped in a UAPIPacket and split by UAPI.CreateFragments. A null data argument or a
        /// missing data comm sends nothing and returns false.
        /// </summary>
        protected override bool WriteData(byte[] data)
        {
            bool ret = false;
            try
            {
                if (_dataComm != null && data != null)
                {
                    if (_supportSendIR)
                    {
                        ret = _dataComm.WriteBytes(data);
                    }
                    else
                    {
                        UAPIPacket[] packets = UAPI.CreateFragments(new UAPIPacket(data), 60);
                        ret = true;

                        Logger.DebugWriteLine(" ------------ sending fragmented UAPI packets: " + packets.Length);
                        for (int i = 0; i < packets.Length; ++i)
                        {
                            // The first failed fragment stops the loop and makes the result false;
                            // the fragments after it are not sent.
                            if (_dataComm.WriteBytes(packets[i].ToBytes(), (int)FENTETROBlaster.CommandOptions.NoOptions) == false)
                            {
                                ret = false;
                                break;
                            }
                            else if (i < packets.Length - 1)
                            {
                                // No pause follows the last fragment.
                                Thread.Sleep(SendPacketInterval);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Sends command 2 with the device type bytes as its only parameter. It returns the key map
        /// that CheckReturnPacket extracts, or an empty list if the command fails.
        /// </summary>
        public override List<byte> GetKeyMap(byte[] deviceTypeNum)
        {
            Logger.DebugWriteLine("GetKeyMap...");

            List<byte> lstKeyMap = new List<byte>();

            List<List<byte>> lstArguments = new List<List<byte>>();
            List<byte> arg = new List<byte>();
            List<byte> keyData = new List<byte>();
            arg.AddRange(deviceTypeNum);
            lstArguments.Add(arg);
            List<byte> cmd = CreateBlasterCommand(2, lstArguments);

            if (ExecuteCommandWithOptions(cmd, (byte)FENTETROBlaster.CommandOptions.WaitForReply, 2, true, MiniQSBlaster.LongResponseTimeout, keyData))
            {
                CheckReturnPacket(keyData, lstKeyMap);
            }

            return lstKeyMap;
        }

        /// <summary>
        /// Sends command 17 with no parameters, so the frame before wrapping is 00 01 11. The reply
        /// data holds a count N followed by N two-byte big-endian codes, and an empty list is
        /// returned when the exchange or its status fails.
        /// </summary>
        public override List<Int16> ListAllUpgradeCodes()
        {
            Logger.DebugWriteLine("listAllUpgradeCodes...");

            List<Int16> lstSupportedUpgrades = new List<Int16>();
            int offSet = 0;
            List<byte> buffer = new List<byte>();
            List<byte> reply = new List<byte>();
            List<List<byte>> lstArguments = new List<List<byte>>();
            List<byte> cmd = new List<byte>();

            cmd = CreateBlasterCommand(17, lstArguments);
            if (ExecuteCommandWithOptions(cmd, (byte)FENTETROBlaster.CommandOptions.WaitForReply, 3, true, MiniQSBlaster.LongResponseTimeout,
                reply))
            {
                CheckReturnPacket(reply, buffer);

                if (reply != null && CheckReturnPacketStatus(reply))
                {
                    byte[] replyBuffer = buffer.ToArray();

                    if (replyBuffer != null)
                    {
                        try
                        {
                            // An empty buffer throws here, and the catch returns the empty list.
                            int numberOfCodes = replyBuffer[offSet];

                            // A reply shorter than its declared count is skipped as a whole rather
                            // than read in part; for N = 3 at least 7 bytes are needed.
                            if (replyBuffer.Length >= numberOfCodes * 2 + 1)
                            {

                                int index = offSet + 1;
                                for (int i = 0; i < numberOfCodes * 2; i += 2)
                                {

                                    // Example: 02 00 05 01 2C yields 5 and 300. A high byte of
                                    // 0x80 or more gives a negative Int16, so 80 00 becomes
                                    // -32768.
                                    Int16 currCode = (Int16)((replyBuffer[index + i] * 256) + replyBuffer[index + i + 1]);
                                    lstSupportedUpgrades.Add(currCode);
                                }
                            }
                        }
                        catch (Exception ex) { Debug.WriteLine(ex.ToString()); }
                    }
                }
                else
                {
                    Debug.WriteLine("ListAllUpgradeCodes failed: " + LastReturnStatusCode);
                }
            }

            return lstSupportedUpgrades;
        }

        /// <summary>
        /// Nothing is sent and false is returned for any reset command.
        /// </summary>
        public override bool MasterReset(MasterResetCommand resetCommand)
        {
            return false;
        }

        /// <summary>
        /// Does nothing when given the current data comm. Otherwise it unhooks and disconnects the
        /// old one, then builds a new UAPI over the new data comm, null included, before
        /// validating.
        /// </summary>
        public override void SetDataComm(IDataComm dataComm)
        {
            try
            {
                if (dataComm != _dataComm)
                {
                    if (_dataComm != null)
                    {
                        // Removed before Disconnect so the old UAPI no longer routes packets to
                        // HandleUAPIPacket.
                        _UAPI.UAPIPacketEvent -= HandleUAPIPacket;
                        _dataComm.Disconnect();
                        _dataComm = null;
                    }

                    _dataComm = dataComm;
                    _UAPI = new UAPI(dataComm);
                    _UAPI.UAPIPacketEvent += HandleUAPIPacket;

                    if (dataComm != null)
                    {
                        BlasterType = FENTETRO.Services.Blaster.BlasterType.IRBridge;
                        _isLocalIRBlaster = false;
                        // Cleared before ValidateRemote so its request goes out through the
                        // fragmented path; ValidateRemote sets it again only if the remote answers
                        // with a status response.
                        _supportSendIR = false;

                        IsValid = ValidateRemote();
                        if (IsValid)
                        {
                            // Only a validated remote gets the version query and a Normal lock
                            // status; an invalid one keeps whatever lock status it had.
                            GetVersion();
                            _currentBlasterLockStatus = FENTETROBlaster.BlasterLockStatus.Normal;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }

        public override bool SendKey(byte[] deviceTypeNum, byte keyCode, byte keyFlag, byte[] irCode)
        {
            bool ret = base.SendKey(deviceTypeNum, keyCode, keyFlag, irCode);
            // MiniQS don't have a way to know if ir sent successfully, as blaster
            if (!_supportSendIR)
            {
                ret = true;
            }

            // Restarts the keep-alive thread that StopIR pauses; the cast requires the data comm
            // to be a TCPDataComm.
            if (RequiresStopIr && IRKeepAlive)
            {
                ((TCPDataComm)_dataComm).ResumeIRKeepAliveThread();
            }

            return ret;
        }

        /// <summary>
        /// Pauses the keep-alive thread. If a stop is pending, it sends a wake-up and waits for its
        /// status; otherwise it returns the two-byte status IRSent, 0 without sending. The pending
        /// flag is cleared at the end in every case, failure included, and the result is null if an
        /// exception is thrown before the list is created.
        /// </summary>
        public override List<byte> StopIR()
        {
            Logger.DebugWriteLine("stopIR... ");

            List<byte> lstStatus = null;
            try
            {
                if (_dataComm != null && IRKeepAlive)
                {
                    ((TCPDataComm)_dataComm).PauseIRKeepAliveThread();
                }

                if (RequiresStopIr == true)
                {
                    int pktNumber = 3;
                    lstStatus = new List<byte>();

                    List<byte> cmd = new List<byte>();
                    UAPIPacket packet = UAPIPacket.CreateBlasterCommandPacket(NEVO_CMD_WAKEUP);
                    cmd.AddRange(packet.ToBytes());
                    // KeepPreviousReply stops Blast from clearing _uapiPacket, so a reply that is
                    // already stored can satisfy this wait.
                    if (ExecuteCommandWithOptions(cmd, (byte)(FENTETROBlaster.CommandOptions.WaitForReply | FENTETROBlaster.CommandOptions.KeepPreviousReply), pktNumber, true, MiniQSBlaster.ResponseTimeout, lstStatus))
                    {
                        SetRequiresStopIr(false);
                    }
                }
                else
                {
                    lstStatus = new List<byte>();
                    lstStatus.Add((byte)FENTETROBlaster.ReturnStatusCode.IRSent);
                    lstStatus.Add((byte)0x00);
                }
            }
            catch (Exception ex) { Debug.WriteLine(ex.ToString()); }

            SetRequiresStopIr(false);
            return lstStatus;
        }

        /// <summary>
        /// Asks the remote for its info and returns true whenever the exchange succeeds and a
        /// packet is stored, even one whose opcode is not a status response. Only a status response
        /// enables _supportSendIR and sets the virtual remote fields.
        /// </summary>
        public bool ValidateRemote()
        {
            bool ret = false;
            if (_dataComm != null)
            {
                UAPIPacket packet = UAPIPacket.GetRemoteInfo();
                List<byte> cmd = new List<byte>();
                List<byte> status = new List<byte>();
                cmd.AddRange(packet.ToBytes());
                if (ExecuteCommandWithOptions(cmd, (byte)FENTETROBlaster.CommandOptions.WaitForReply, 2, true, MiniQSBlaster.LongResponseTimeout, status))
                {
                    if (_uapiPacket != null)
                    {
                        if (_uapiPacket.OpCode == UAPIPacket.OpCodeType.FENTETRO_OP_STATUS_RESP)
                        {
                            _supportSendIR = true;
                            if (_uapiPacket.Payload != null && _uapiPacket.Payload.Length > 0)
                            {
                                // first byte is # of virtual remotes correspoinding to model.xml's Nevo instances
                                _virtualRemoteCount = _uapiPacket.Payload[0];
                                // Each port takes two bytes after the count byte, and a count
                                // larger than the pairs present is cut down: payload 03 1F 90
                                // holds one pair, so the count becomes 1.
                                int availablePorts = (_uapiPacket.Payload.Length - 1) / 2;
                                if (_virtualRemoteCount > availablePorts)
                                {
                                    _virtualRemoteCount = availablePorts;
                                }
                                if (_virtualRemoteCount > 0)
                                {
                                    _virtualRemotePorts = new int[_virtualRemoteCount];
                                    for (int i = 0; i < _virtualRemoteCount; i++)
                                    {
                                        // Ports are big-endian, so payload 02 1F 90 1F 91 gives
                                        // ports 8080 and 8081.
                                        _virtualRemotePorts[i] = (_uapiPacket.Payload[i * 2 + 1] << 8) + _uapiPacket.Payload[i * 2 + 2];
                                    }
                                }
                            }
                        }
                        ret = true;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the stored payload even after a timed-out wait if a packet was already stored.
        /// It returns null when no packet is stored or there is no data comm.
        /// </summary>
        public override byte[] WaitForReply(int milliSeconds)
        {
            byte[] data = null;
            if (_dataComm != null)
            {
                Logger.DebugWriteLine("Wait for reply: " + milliSeconds);
                WaitForEvent(milliSeconds);
                lock (_objLockPacket)
                {
                    if (_uapiPacket != null)
                    {
                        data = _uapiPacket.Payload;
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Returns true only if the wake-up exchange succeeds, but clears the pending stop flag
        /// either way.
        /// </summary>
        public override bool WakeUp()
        {
            bool ret = false;

            if (_dataComm != null)
            {
                UAPIPacket packet = UAPIPacket.CreateBlasterCommandPacket(NEVO_CMD_WAKEUP);
                List<byte> cmd = new List<byte>();
                List<byte> status = new List<byte>();
                cmd.AddRange(packet.ToBytes());
                if (ExecuteCommandWithOptions(cmd, (byte)FENTETROBlaster.CommandOptions.WaitForReply, 3, false, ResponseTimeout, status))
                {
                    ret = true;
                }
                SetRequiresStopIr(false);
            }

            return ret;
        }

        /// <summary>
        /// The reset comes before the base read, so a signal left by an earlier packet is discarded
        /// and only a new HandleUAPIPacket call sets it again.
        /// </summary>
        protected override byte[] ReadData()
        {
            _dataReady.Reset();

            return base.ReadData();
        }
    }
}
