/*
 * Implements a blaster that has no data comm of its own. Every operation calls the BlasterService
 * or SetupService of JavaServicesManager.Singleton, and a service return of 0 counts as success.
 * The constructor reads the firmware version, and when it starts with "25" it picks LocalIR or
 * PCSimulation by the blaster name. SendKey, StopIR and GetKeyMap refuse to work while the stored
 * version is empty or "UNKNOWN", and set the last status to NOVALIDCONNECTION. Of these, only
 * SendKey queries the version again before giving up. Service exceptions are caught and logged,
 * and the method returns its failure value.
 */
using System;
using System.Collections.Generic;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services.Blaster;

namespace FENTETRO.Services.Blaster
{
    public class UEISDKBlaster : FENTETROBlaster
    {

        private const string QSBlasterVersionPrefix = "25";
        private const string QSMiniBlasterVersionPrefix = "36";
        private const string BlasterVersion_Unknown = "UNKNOWN";

        /// <summary>
        /// base receives null because all I/O goes through the services. GetVersion returns null
        /// when there is no setup service or its call throws. In that case, or when the version
        /// lacks the "25" prefix, the blasterType passed in is kept. For example, a "25…" version
        /// with the name "LOCALIR" gives LocalIR, and any other name gives PCSimulation.
        /// </summary>
        public UEISDKBlaster(string name, BlasterType blasterType) : base(null)
        {
            Name = name;
            _blasterType = blasterType;
            _isValid = true;

            //determine BlasterType here.
            _firmwareVersion = GetVersion();

            if (!(string.IsNullOrEmpty(_firmwareVersion)))
            {
                if (_firmwareVersion.StartsWith(QSBlasterVersionPrefix))
                {
                    if (Name == "LOCALIR")
                    {
                        _blasterType = BlasterType.LocalIR;
                    }
                    else
                    {
                        _blasterType = BlasterType.PCSimulation;
                    }
                }
            }
        }

        /// <summary>
        /// The setter forwards the value to the service and logs the result. It stores the value
        /// even when the service is missing or the call fails, so the getter returns the last value
        /// set and not the state the service reports.
        /// </summary>
        public override bool IRKeepAlive
        {
            set
            {
                bool bRet = false;
                var service = JavaServicesManager.Singleton.BlasterService;
                if (service != null)
                {
                    try
                    {
                        bRet = service.SetIRKeepAlive(value);
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine(ex.ToString());
                    }
                }
                Logger.DebugWriteLine("IRKeepAlive: " + bRet.ToString());
                _irKeepAlive = value;
            }
            get
            {
                return _irKeepAlive;
            }
        }

        /// <summary>
        /// The codeset bytes are turned into the service's string form. Unlike SendKey, this does
        /// not check the firmware version first. The result is true only when RemoveCodeset returns
        /// 0.
        /// </summary>
        public override bool DeleteDownloadCode(byte[] deviceTypeNum)
        {
            bool bRet = false;

            var service = JavaServicesManager.Singleton.BlasterService;
            if (service != null)
            {
                try
                {
                    string deviceNum = DeviceTypeHelper.ConvertcodesetBytesToString(deviceTypeNum);
                    var ret = service.RemoveCodeset(deviceNum);
                    if (ret == 0)
                        bRet = true;
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }

            Logger.DebugWriteLine("DeleteDownloadCode: " + bRet.ToString());
            return bRet;
        }

        /// <summary>
        /// Returns false without calling any service.
        /// </summary>
        public override bool DeleteLearnedCode(byte[] learnCodeId)
        {
            return false;
        }

        /// <summary>
        /// A null deviceTypeNum or data returns false without calling the service. Otherwise the
        /// result is true only when Download returns 0.
        /// </summary>
        public override bool DownLoadDeviceToFDRA(byte[] deviceTypeNum, byte[] data)
        {
            bool bRet = false;

            if (deviceTypeNum != null && data != null)
            {
                var service = JavaServicesManager.Singleton.BlasterService;
                if (service != null)
                {
                    try
                    {
                        string deviceNum = DeviceTypeHelper.ConvertcodesetBytesToString(deviceTypeNum);

                        if (service.Download(deviceNum, data) == 0)
                            bRet = true;
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine(ex.ToString());
                    }
                }
            }
            Logger.DebugWriteLine("downLoadDeviceToFDRA: " + bRet.ToString());
            return bRet;
        }

        /// <summary>
        /// Returns an empty list when there is no service, when the version is missing or "UNKNOWN"
        /// (which also sets the status), or when the service throws. The stored version is not
        /// queried again here, so until a SendKey call succeeds in reading it, this keeps failing.
        /// Each element of the service map is cast to a byte.
        /// </summary>
        public override List<byte> GetKeyMap(byte[] deviceTypeNum)
        {
            List<byte> keyMap = new List<byte>();

            var service = JavaServicesManager.Singleton.BlasterService;
            if (service != null)
            {
                try
                {
                    if ((string.IsNullOrEmpty(_firmwareVersion)) || (string.Compare(_firmwareVersion, BlasterVersion_Unknown, true) == 0))
                    {
                        _lastReturnStatusCode = BlasterReturnStatusCode.NOVALIDCONNECTION;
                        return keyMap;
                    }
                    string deviceNum = DeviceTypeHelper.ConvertcodesetBytesToString(deviceTypeNum);
                    var map = service.GetKeyMap(deviceNum);
                    if (map != null)
                    {
                        foreach (var b in map)
                        {
                            keyMap.Add((byte)b);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }

            Logger.DebugWriteLine("GetKeyMap: " + keyMap.Count);
            return keyMap;
        }

        /// <summary>
        /// Returns null when the setup service is missing or its call throws. SendKey and the
        /// constructor treat null the same as "UNKNOWN".
        /// </summary>
        public override string GetVersion()
        {
            string version = null;
            var service = JavaServicesManager.Singleton.SetupService;
            if (service != null)
            {
                try
                {
                    version = service.GetBlasterVersion();
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }
            return version;
        }

        /// <summary>
        /// Each value from the service is cast to short. A missing service, a null result or an
        /// exception gives an empty list.
        /// </summary>
        public override List<short> ListAllUpgradeCodes()
        {
            List<short> versions = new List<short>();
            var service = JavaServicesManager.Singleton.BlasterService;
            if (service != null)
            {
                try
                {
                    var vs = service.ListAllUpgradeCodes();

                    if (vs != null)
                    {
                        foreach (var v in vs)
                        {
                            versions.Add((short)v);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }
            return versions;
        }

        /// <summary>
        /// Returns true without calling any service.
        /// </summary>
        public override bool MasterReset(MasterResetCommand resetCommand)
        {
            return true;
        }

        public override bool SendKey(byte[] deviceTypeNum, byte keyCode, byte keyFlag, byte[] irCode)
        {
            Logger.DebugWriteLine("SendKey... ");
            bool bRet = false;
            // Bit 0x80 of keyFlag picks a macro. For example, 0x81 calls SendIRMacro, while 0x01
            // calls SendIR with a flag of 0x0. irCode is not passed to the service.
            bool bIRMacro = ((keyFlag & 0x80) == 0x80);

            var service = JavaServicesManager.Singleton.BlasterService;
            if (service != null)
            {
                // When no valid version is stored, it is queried once more and saved. If it is
                // still missing or "UNKNOWN", the call fails with NOVALIDCONNECTION before the
                // service is used.
                if ((string.IsNullOrEmpty(_firmwareVersion)) || (string.Compare(_firmwareVersion, BlasterVersion_Unknown, true) == 0))
                {
                    _firmwareVersion = GetVersion();

                    if ((string.IsNullOrEmpty(_firmwareVersion)) || (string.Compare(_firmwareVersion, BlasterVersion_Unknown, true) == 0))
                    {
                        _lastReturnStatusCode = BlasterReturnStatusCode.NOVALIDCONNECTION;
                        return false;
                    }
                }

                try
                {
                    string deviceNum = DeviceTypeHelper.ConvertcodesetBytesToString(deviceTypeNum);
                    int ret = 0;
                    if (bIRMacro)
                    {
                        ret = service.SendIRMacro(deviceNum, keyCode);
                    }
                    else
                    {
                        ret = service.SendIR(deviceNum, keyCode, 0x0);
                    }
                    if (ret == 0)
                    {
                        bRet = true;
                        Logger.DebugWriteLine("SendKey: success. ");
                    }
                    else
                    {
                        // Only a status of 13 from the service changes the stored status, to
                        // NOVALIDCONNECTION. Other failure codes leave it as it was.
                        if (service.GetLastBlasterReturnStatusCode() == 13)
                        {
                            _lastReturnStatusCode = BlasterReturnStatusCode.NOVALIDCONNECTION;
                        }
                        Logger.DebugWriteLine("SendKey: FAILED. ");
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }

            return bRet;
        }

        /// <summary>
        /// Returns null when there is no service, when no valid version is stored, or when the
        /// service call throws. Otherwise it returns 0x01 followed by 0x00 on success, or by the
        /// low byte of the service code. For example, code 5 gives 0x01 0x05.
        /// </summary>
        public override List<byte> StopIR()
        {
            Logger.DebugWriteLine("stopIR... ");
            List<byte> ret = null;

            var service = JavaServicesManager.Singleton.BlasterService;
            if (service != null)
            {
                if ((string.IsNullOrEmpty(_firmwareVersion)) || (string.Compare(_firmwareVersion, BlasterVersion_Unknown, true) == 0))
                {
                    _lastReturnStatusCode = BlasterReturnStatusCode.NOVALIDCONNECTION;
                    return ret;
                }

                try
                {
                    var value = service.StopIR();
                    ret = new List<byte>();
                    if (value == 0)
                    {
                        ret.Add(0x01);
                        ret.Add(0x00);
                    }
                    else
                    {
                        ret.Add(0x01);
                        ret.Add((byte)value);
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }
            return ret;
        }

        public override bool WakeUp()
        {
            // Returns true without calling any service.
            return true;
        }
    }
}
