/*
 * Drives a UCE set-top box as a blaster over a TCP data comm. Requests are built by
 * UCECommandManager and sent through the base ExecuteCommandWithOptions, which fills a reply list.
 * The WaitForReply override strips the QS2 header from each raw reply, so only the payload comes
 * back. Configuration and current mode are cached for SyncInterval ms, and ResetCachedData forces
 * both to be fetched again. Firmware version and device list are requested on every call. Code
 * download, key map, upgrade and reset members return fixed values without contacting the box.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services.Blaster.UCE;
using System.Threading;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace FENTETRO.Services.Blaster
{
    public class UCEBlaster : FENTETROBlaster
    {
        /// <summary>
        /// The constructor sets this as the receive buffer size of the TCPDataComm, so one socket
        /// read returns at most 2048 bytes.
        /// </summary>
        public const int DefaultBufferSize = 2048;
        private const string DefaultMode = "init";
        
        private const byte ExitInitModeKeycode = 0x21;
        private const string FAKEUCEConfiguration = "<uce><config mode=\"currentMode\"><activity id=\"TV\" /><activity id=\"Bluray\" /><activity id=\"Game\" /><activity id=\"DVR\"/><activity id=\"Music\" /></config></uce>";
        private const int LongResponseTimeout = 1000;
        private const int ResponseTimeout = 1000;
        private const int SendKeyTimeout = 1000;
        private const int SendPacketInterval = 300;
        /// <summary>
        /// This is how long, in ms, a fetched configuration or mode stays cached before
        /// GetConfiguration or GetCurrentMode asks the box again.
        /// </summary>
        private const int SyncInterval = 5 * 1000; //5 seconds.
        public const int UCDPort = 2307;
        public const string UCEStaticIP = "10.41.5.50";
        /// <summary>Where the set-top box is reached (setting; the box's own address is UCEStaticIP:UCDPort).</summary>
        public static string UCEAddress { get; set; } = "127.0.0.1";
        public static int UCEPort { get; set; } = UCDPort;
        private const string UCEVersion = "1.0.0";
            
        //UCE related variables
        private int _lastSyncGetconfiguration = 0;
        /// <summary>
        /// These hold the Environment.TickCount of the last successful fetch. A value of 0 plus an
        /// empty cached string means nothing is cached.
        /// </summary>
        private int _lastSyncGetcurrentMode = 0;
        private string _currentConfiguration = string.Empty;
        private string _currentMode = string.Empty;
        private string _id = string.Empty;

        //Regular expression
        private static readonly Regex _regexParseCurrentMode = new Regex("<C\\s*m=*\"([A-Za-z0-9_]+)\"\\s*/>", RegexOptions.IgnoreCase);
        /// <summary>
        /// Group 1 takes the r attribute of a V element. For example, &lt;V r="2.1.0"/&gt; yields
        /// 2.1.0. The current-mode regex above takes the m attribute of a C element in the same
        /// way, for example &lt;C m="TV"/&gt; yields TV.
        /// </summary>
        private static readonly Regex _regexParseFirmwareVersion = new Regex("<V\\s*r=\"([A-Za-z0-9.]+)\"\\s*/>", RegexOptions.IgnoreCase);
        
        // For simple IP range checking.
        private static readonly Regex _regexCheckIPRange = new Regex("^10\\.41\\.5\\.([1-9]|[1-9][0-9]|1([0-9][0-9])|2([0-4][0-9]|5[0-5]))$");
 
        protected override int WaitForBlasterTimeout
        {
            get
            {
                return ResponseTimeout;
            }
        }

        /// <summary>
        /// The dataComm passed in must be a TCPDataComm, because the constructor casts it to set
        /// the receive buffer size. _id comes from the tick count and only tags debug lines, so log
        /// output from two instances can be told apart.
        /// </summary>
        public UCEBlaster(IDataComm dataComm)
            : base(dataComm)
        {
            _supportSendIR = false;
            _name = "UCESetopBox";
            ((TCPDataComm)dataComm).RecvBufferSize = UCEBlaster.DefaultBufferSize;
            _isValid = true;
            _id = Environment.TickCount.ToString();
        }

        /// <summary>
        /// Returns the first capture of group 1, or an empty string when data is null or empty,
        /// regex is null, or nothing matches. GetCurrentMode and GetFirmwareVersion rely on the
        /// empty result to mean failure.
        /// </summary>
        private string ParseResult(string data, Regex regex)
        {
            string result = string.Empty;

            if (!string.IsNullOrEmpty(data) && regex != null)
            {
                Logger.DebugWriteLine("------- ParseResult: " + data);

                Match regexMatch = regex.Match(data);

                if (regexMatch.Success && regexMatch.Groups.Count >= 2)
                {
                    var t = regexMatch.Groups[1].Captures;
                    if (t != null && t.Count > 0)
                    {
                        result = t[0].ToString();
                        Logger.DebugWriteLine("------- Result: " + result);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The parameter lists are concatenated into a frame one byte longer than their total, and
        /// the final byte is left as 0. That frame is wrapped in a QS2Packet with the command and
        /// 0x0. For example, parameters of 2 and 3 bytes give a 6-byte frame ending in 0. The total
        /// is kept in a short, so a sum past 32767 wraps negative. The array allocation then
        /// throws, the exception is caught, and an empty list is returned.
        /// </summary>
        protected override List<byte> CreateBlasterCommand(byte command, List<List<byte>> listOfParams)
        {
            short num = 0;
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < listOfParams.Count; i++)
            {
                num = (short)(num + listOfParams[i].Count);
            }
            byte[] frame = null;
            try
            {
                int posFrame = 0;
                num++;
                frame = new byte[num];
                for (int i = 0; i < listOfParams.Count; i++)
                {
                    List<byte> lstParam = listOfParams[i];
                    Array.Copy(lstParam.ToArray(), 0, frame, posFrame, lstParam.Count);
                    posFrame += lstParam.Count;
                }

                QS2Packet packet = new QS2Packet(command, 0x0, frame);
                bytes.AddRange(packet.ToBytes());
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }

            return bytes;
        }

        /// <summary>
        /// Returns false without sending anything to the box.
        /// </summary>
        public override bool DeleteDownloadCode(byte[] deviceTypeNum)
        {
            return false;
        }

        public override bool DownLoadDeviceToFDRA(byte[] deviceTypeNum, byte[] data)
        {
            return false;
        }

        /// <summary>
        /// Asks the box again only when more than SyncInterval ms have passed or nothing is cached.
        /// For example, after a fetch at tick 10000, a call at 14000 returns the cached text and a
        /// call at 15001 sends a new request.
        /// </summary>
        public string GetConfiguration()
        {
            if (Math.Abs(Environment.TickCount - _lastSyncGetconfiguration) > SyncInterval || string.IsNullOrEmpty(_currentConfiguration))
            {
                Logger.DebugWriteLine("------- Get UCE Configuration -----------" + _id);

                List<byte> frame1 = new List<byte>();
                List<byte> frame = new List<byte>();
                frame1.AddRange(UCECommandManager.CreateGetConfigCommand());

                // The reply payload is written into frame, with ResponseTimeout as the wait. On
                // failure the cache is cleared but the timestamp is left alone, so the empty
                // string forces a new request on the next call.
                if (ExecuteCommandWithOptions(frame1, (byte)UCECommandManager.CommandMapping.NonSync, 2, false, UCEBlaster.ResponseTimeout, frame))
                {
                    if (frame != null)
                    {
                        _lastSyncGetconfiguration = Environment.TickCount;

                        // The whole UTF-8 reply is kept as the configuration with no parsing,
                        // unlike the current mode.
                        _currentConfiguration = Encoding.UTF8.GetString(frame.ToArray());

                        Logger.DebugWriteLine("###: " + _currentConfiguration);
                    }
                    else
                    {
                        _currentConfiguration = string.Empty;
                    }
                }
                else
                {
                    _currentConfiguration = string.Empty;
                }
            }
            return _currentConfiguration;
        }

        /// <summary>
        /// Uses the same caching rule as GetConfiguration. A reply without a C element parses to an
        /// empty mode, and that empty value triggers a new request on the next call.
        /// </summary>
        public string GetCurrentMode()
        {
            if (Math.Abs(Environment.TickCount - _lastSyncGetcurrentMode) > SyncInterval || string.IsNullOrEmpty(_currentMode))
            {
                Logger.DebugWriteLine("------- Get UCE CurrentMode -----------" + _id);

                List<byte> frame1 = new List<byte>();
                List<byte> frame = new List<byte>();
                frame1.AddRange(UCECommandManager.CreateGetCurrentModeCommand());
                
                if (ExecuteCommandWithOptions(frame1, (byte)UCECommandManager.CommandMapping.NonSync, 2, false, UCEBlaster.ResponseTimeout, frame))
                {
                    if (frame != null)
                    {
                        _lastSyncGetcurrentMode = Environment.TickCount;

                        string temp = Encoding.UTF8.GetString(frame.ToArray());

                        _currentMode = ParseResult(temp, _regexParseCurrentMode);
                        Logger.DebugWriteLine("------- Get UCE CurrentMode: " + _currentMode);
                    }
                    else
                    {
                        _currentMode = string.Empty;
                    }
                }
                else
                {
                    _currentMode = string.Empty;
                }
            }
            return _currentMode;
        }

        /// <summary>
        /// Retrieves the current firmware version from the device.
        /// </summary>
        /// <returns>The version of current firmware in string</returns>
        public string GetFirmwareVersion()
        {
            var result = string.Empty;

            Logger.DebugWriteLine("------- Get UCE Firmware Version -----------" + _id);

            List<byte> frame1 = new List<byte>();
            List<byte> frame = new List<byte>();
            frame1.AddRange(UCECommandManager.CreateRequestFirmwareVersion());

            if (ExecuteCommandWithOptions(frame1, (byte)UCECommandManager.CommandMapping.FENTETROConnectionSetting, (byte)UCECommandManager.SubCommandMapping.ClientRequestVersion, false, UCEBlaster.ResponseTimeout, frame))
            {
                if (frame != null)
                {
                    string temp = Encoding.UTF8.GetString(frame.ToArray());
                    result = ParseResult(temp, _regexParseFirmwareVersion);

                    Logger.DebugWriteLine("------- Get UCE firmware ver: " + result);
                }
            }
            return result;
        }

        public override List<byte> GetKeyMap(byte[] deviceTypeNum)
        {
            Logger.DebugWriteLine("GetKeyMap...");

            return new List<byte>();
        }

        /// <summary>
        /// Returns the raw UTF-8 reply text, not cached, or an empty string when the request fails.
        /// </summary>
        public string GetUCEDeviceList()
        {
            string result = string.Empty;

            Logger.DebugWriteLine("------- Get UCE Device List -----------");

            List<byte> frame1 = new List<byte>();
            List<byte> frame = new List<byte>();
            frame1.AddRange(UCECommandManager.CreateRequestDeviceList());

            if (ExecuteCommandWithOptions(frame1, (byte)UCECommandManager.CommandMapping.FENTETROConnectionSetting, (byte)UCECommandManager.SubCommandMapping.ClientRequestDeviceList, false, UCEBlaster.ResponseTimeout, frame))
            {
                if (frame != null)
                {
                    result = Encoding.UTF8.GetString(frame.ToArray());
                    Logger.DebugWriteLine("------- Get UCE device list: " + result);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the static UCE service version instead of querying the firmware.
        /// </summary>
        /// <returns>The version of UCE service in string.</returns>
        public override string GetVersion()
        {
            // The constant is also written into _firmwareVersion, replacing any value stored
            // before.
            _firmwareVersion = UCEVersion;
            return _firmwareVersion;
        }

        public override List<short> ListAllUpgradeCodes()
        {
            Logger.DebugWriteLine("listAllUpgradeCodes...");

            return new List<short>();
        }

        public override bool MasterReset(MasterResetCommand resetCommand)
        {
            return false;
        }

        /// <summary>
        /// Zeroed timestamps and empty strings make the next GetConfiguration and GetCurrentMode
        /// calls query the box rather than return old data.
        /// </summary>
        public void ResetCachedData()
        {
            _lastSyncGetconfiguration = 0;
            _lastSyncGetcurrentMode = 0;
            _currentConfiguration = string.Empty;
            _currentMode = string.Empty;
        }

        /// <summary>
        /// Only keyCode is sent, and deviceTypeNum, keyFlag and irCode play no part. The command
        /// goes through ExecuteCommandWithOptions with a timeout of 0. After a success the thread
        /// sleeps for the base SleepInterval before returning, which spaces out keys sent one after
        /// another.
        /// </summary>
        public override bool SendKey(byte[] deviceTypeNum, byte keyCode, byte keyFlag, byte[] irCode)
        {
            List<byte> frame1 = new List<byte>();
            frame1.AddRange(UCECommandManager.CreateSenKeyCommand(keyCode));

            byte retries = 1;
            List<byte> frame = new List<byte>();
            bool bRet = ExecuteCommandWithOptions(frame1, retries, 2, false, 0, frame);
            if (bRet)
                Thread.Sleep(SleepInterval);
            return bRet;
        }

        /// <summary>
        /// The handler is detached and the old channel disconnected before the new one is attached,
        /// so the old channel stops feeding _dataAvailable. Passing the current channel again does
        /// nothing. Passing null drops the current channel and attaches nothing. Exceptions are
        /// only logged.
        /// </summary>
        public override void SetDataComm(IDataComm dataComm)
        {
            try
            {
                if (dataComm != this._dataComm)
                {
                    if (this._dataComm != null)
                    {
                        this._dataComm.DataAvailableEvent -= this._dataAvailable;
                        this._dataComm.Disconnect();
                        this._dataComm = null;
                    }
                    this._dataComm = dataComm;
                    if (dataComm != null)
                    {
                        this._dataComm.DataAvailableEvent += this._dataAvailable;
                        base.BlasterType = BlasterType.UCE;

                        this._isLocalIRBlaster = false;
                        IsValid = true;
                        _currentBlasterLockStatus = BlasterLockStatus.Normal;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Returns the fixed pair 0x01 0x00 without contacting the box. This is the same shape
        /// UEISDKBlaster returns when its service reports success.
        /// </summary>
        public override List<byte> StopIR()
        {
            List<byte> ret = new List<byte>();
            ret.Add(0x01);
            ret.Add(0x00);
            return ret;
        }

        /// <summary>
        /// The mode is switched by sending modeKey as a key code over the same path as SendKey. The
        /// byte cast keeps only the low 8 bits, so 300 is sent as 44. Returns true only when the
        /// command succeeds.
        /// </summary>
        public bool SwitchMode(int modeKey, string modeName)
        {
            var result = false;

            Logger.DebugWriteLine("------- UCE SwitchMode -----------" + _id);

            List<byte> frame1 = new List<byte>();
            frame1.AddRange(UCECommandManager.CreateSenKeyCommand((byte)modeKey));

            byte retries = 1;
            List<byte> frame = new List<byte>();

            if (ExecuteCommandWithOptions(frame1, retries, 2, false, 0, frame))
            {
                result = true;
            }
            return result;
        }

        public override bool WakeUp()
        {
            return true;
        }

        /// <summary>
        /// The base call returns raw bytes, and only the QS2 payload is passed on, so
        /// GetConfiguration and the other readers receive body bytes without the header. A null
        /// result, meaning no reply, is passed through unchanged.
        /// </summary>
        public override byte[] WaitForReply(int milliSeconds)
        {
            byte[] result = base.WaitForReply(milliSeconds);

            if (result != null)
            {
                result = QS2Packet.CreateQS2Packet(result).Payload;
            }

            return result;
        }
    }
}
