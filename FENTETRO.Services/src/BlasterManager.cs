/*
 * Keeps a registry of IR blasters keyed by name, tracks which one is current, and carries IR
 * sends, codeset downloads, key-map queries and resets to it. Most operations go first to the
 * BlasterService or SetupService from JavaServicesManager, and a few fall back to the current
 * FENTETROBlaster object when no service is available. Selection paths set _currentBlaster and
 * _currentBlasterName, then call OpenDatabase and GetAllUpgradeCodes. OpenDatabase maps the
 * blaster type to a database variant and opens that database through SwitchDatabase.
 * GetAllUpgradeCodes refreshes the cached list of codesets on the blaster. The local IR blaster
 * has no object: it is a null registry entry under LOCALIRBLASTER, with a null current blaster,
 * while the UCE* methods work on a separate entry named "UCESetopBox".
 */
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.NevoCommon.Interfaces;
using FENTETRO.Nevo.Config;
using FENTETRO.Services.Blaster;
using FENTETRO.Services.Managers;
using FENTETRO.Services.Protocol.RemoteAPI;
using System;
using System.Collections.Generic;
using System.Threading;
using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;

namespace FENTETRO.Services
{
    /// <summary>
    /// A single instance is created lazily through Singleton, and the private constructor keeps
    /// other code from creating more.
    /// </summary>
    public class BlasterManager : IControl
    {
        private const int BLASTERWAITFORLOCKINTER = 1000;
        public const string LOCALIRBLASTER = "LOCALIR";
        /// <summary>
        /// RemoveLowUseCodesets acts only when the usage list holds more than this many records, so
        /// at least 17 are needed.
        /// </summary>
        private const int MINIMUMCODESETSCOUNTTOCHECK = 16;
        /// <summary>
        /// Number of least-used codesets RemoveLowUseCodesets deletes in one pass.
        /// </summary>
        private const int MINIMUMCODESETSTOREMOVE = 2;
        private const int TCPBlasterPort = 22221;
        private bool _checkingStatus;
        /// <summary>
        /// Registry keyed by blaster name, IR-bridge MAC or BLE peripheral UUID text. The
        /// LOCALIRBLASTER key maps to null, so code reading values must check for null, while
        /// ContainsKey and TryGetValue still report the key as present.
        /// </summary>
        private Dictionary<string, FENTETROBlaster> _blasters = new Dictionary<string, FENTETROBlaster>();
        /// <summary>
        /// Null both while the local IR blaster is selected and while nothing is selected;
        /// IsLocalBlaster tells the two apart by _currentBlasterName.
        /// </summary>
        private FENTETROBlaster _currentBlaster;
        private string _currentBlasterName = string.Empty;
        /// <summary>
        /// Database variant chosen by OpenDatabase and read by SwitchDatabase; it starts as QSMini.
        /// </summary>
        private FENTETRO.Nevo.Config.BlasterVariant _currentBlaterVariant = FENTETRO.Nevo.Config.BlasterVariant.QSMini;
        /// <summary>
        /// Short-form IDs of codesets known to be on the current blaster. GetAllUpgradeCodes
        /// replaces the list, CheckCodeset adds to it after a successful download, and HasCodeset
        /// reads it when there is no BlasterService.
        /// </summary>
        private List<short> _codesets = new List<short>();
        /// <summary>
        /// One record per cached codeset, rebuilt by GetAllUpgradeCodes with Usage left at zero;
        /// RemoveLowUseCodesets sorts a copy of it by Usage.
        /// </summary>
        private List<CodesetRecord> _codesetUsages = new List<CodesetRecord>();
        /// <summary>
        /// Serializes calls on _currentBlaster made by GetAllUpgradeCodes, GetKeyMap and
        /// RemoveLowUseCodesets.
        /// </summary>
        private object _lockBlaster = new object();
        private SetupManager _SetupManager;
        private static BlasterManager _singleton = null;
        private static object _lockSingletonObject = new object();
        public static string HostIPAddress = "192.168.0.2";

        public FENTETROBlaster CurrentBlaster
        {
            get { return this._currentBlaster; }
        }

        public string CurrentBlasterName
        {
            get { return this._currentBlasterName; }
        }

        public FENTETRO.Nevo.Config.BlasterVariant CurrentBlasterVariant
        {
            get { return this._currentBlaterVariant; }
        }

        /// <summary>
        /// For the local blaster the version comes from SetupService; otherwise it is the firmware
        /// version of the current blaster object. The result is an empty string when there is no
        /// service or nothing is selected.
        /// </summary>
        public string CurrentBlasterVersion
        {
            get
            {
                string versionString = String.Empty;
                if (this.IsLocalBlaster())
                {
                    SetupService service = JavaServicesManager.Singleton.SetupService;
                    if (service != null)
                    {
                        versionString = service.GetBlasterVersion();
                    }
                }
                else if (this._currentBlaster != null)
                {
                    versionString = this._currentBlaster.FirmwareVersion;
                }
                return versionString;
            }
        }

        /// <summary>
        /// True whenever the LOCALIRBLASTER key is registered. Its value is null, so the result of
        /// TryGetValue decides, not the value it returns.
        /// </summary>
        public bool HasLocalIRBlaster
        {
            get
            {
                FENTETROBlaster blaster = null;
                if (this._blasters.TryGetValue(LOCALIRBLASTER, out blaster))
                {
                    return true;
                } 
                return false;
            }
        }

        /// <summary>
        /// Starts at UNKOWN_ERROR and is returned unchanged when no service or blaster answers. For
        /// the local blaster, the integer from GetLastResultcode is cast straight to the enum, so
        /// the service's codes must line up with the enum values.
        /// </summary>
        public FENTETROBlaster.BlasterReturnStatusCode LastBlasterReturnStatus
        {
            get
            {
                FENTETROBlaster.BlasterReturnStatusCode statusCode = FENTETROBlaster.BlasterReturnStatusCode.UNKOWN_ERROR;
                if (this.IsLocalBlaster())
                {
                    SetupService service = JavaServicesManager.Singleton.SetupService;
                    if (service != null)
                    {
                        statusCode = (FENTETROBlaster.BlasterReturnStatusCode)service.GetLastResultcode();
                    }
                }
                else if (this._currentBlaster != null)
                {
                    statusCode = this._currentBlaster.LastReturnStatusCode;
                }
                return statusCode;
            }
        }

        /// <summary>
        /// The null check and the creation both happen inside the lock, so concurrent first callers
        /// receive the same instance; every call takes the lock.
        /// </summary>
        public static BlasterManager Singleton
        {
            get
            {
                lock (_lockSingletonObject)
                {
                    if (_singleton == null)
                    {
                        Debug.DebugWriteLine(" ------------ Creating Blaster manager....");
                        _singleton = new BlasterManager();
                    }
                }
                return _singleton;
            }
        }

        /// <summary>
        /// Sets itself as SetupManager's BlasterManager before anything else, then registers the
        /// UCE set-top box blaster under "UCESetopBox". No blaster is current after construction.
        /// </summary>
        private BlasterManager()
        {
            _SetupManager = SetupManager.Singleton;
            _SetupManager.BlasterManager = this;
            UCEBlaster uceBlaster = new UCEBlaster(new UCETCPDataComm(UCEBlaster.UCEAddress, "UCESetopBox", UCEBlaster.UCEPort));
            _blasters.Add("UCESetopBox", uceBlaster);
        }

        /// <summary>
        /// Returns 0 when the codeset can be used and 1 when it is not cached and its download
        /// failed. Codesets whose string starts with 'O' skip the check, and so does every codeset
        /// while a UCEBlaster is current. The codeset must be non-empty, because its first
        /// character is read.
        /// </summary>
        private int CheckCodeset(string codeset)
        {
            int result = 1;

            if (codeset[0] == 'O')
            {
                return 0;
            }

            if (_currentBlaster != null && _currentBlaster is UCEBlaster)
            {
                return 0;
            }

            // The cache compares short forms from DeviceTypeHelper, so two strings that convert to
            // the same short value count as one codeset.
            short codesetShort = DeviceTypeHelper.ConvertCodesetToShort(codeset);
            if (!_codesets.Contains(codesetShort))
            {
                // downloadResult starts as ERROR, so the test below passes and a codeset missing
                // from the cache is downloaded once.
                ServiceResult downloadResult = ServiceResult.ERROR;
                if (downloadResult != ServiceResult.OK)
                {
                    downloadResult = DownloadCodeset(codeset);
                }
                if (downloadResult == ServiceResult.OK)
                {
                    // Only successful downloads enter the cache, so a failed codeset is tried
                    // again on the next send.
                    _codesets.Add(codesetShort);
                    result = 0;
                }
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Binds _currentBlaster from _currentBlasterName when the object is missing and the name
        /// refers to a non-local registry entry. It returns the blaster found in that case and null
        /// otherwise, including when _currentBlaster was already set.
        /// </summary>
        private FENTETROBlaster GetCurrentBlaster()
        {
            FENTETROBlaster blaster = null;
            if (this._currentBlaster == null && !String.IsNullOrEmpty(this._currentBlasterName) &&
                this._currentBlasterName != LOCALIRBLASTER)
            {
                if (this._blasters.TryGetValue(this._currentBlasterName, out blaster))
                {
                    this._currentBlaster = blaster;
                }
            }
            return blaster;
        }

        ServiceResult IControl.RemoveUnusedCodes(List<string> codesets)
        {
            return default(ServiceResult);
        }

        /// <summary>
        /// The local blaster is the only selection that has a null current blaster together with
        /// the LOCALIRBLASTER name; a null blaster with an empty name means nothing is selected.
        /// </summary>
        private bool IsLocalBlaster()
        {
            return this._currentBlaster == null && this._currentBlasterName == LOCALIRBLASTER;
        }

        /// <summary>
        /// The variant is reset to QSMini on each call. Portal maps to Portal, LocalIR to LocalIR,
        /// and PCSimulation and IRBridge to QSMini, while other types keep QSMini. A null blaster
        /// gives LocalIR only when the local blaster is registered. For example, a Portal-type
        /// blaster from AndroidSelectPortalBlaster yields the Portal variant, and SwitchDatabase
        /// then opens the QSMini database.
        /// </summary>
        private void OpenDatabase(FENTETROBlaster blaster)
        {
            _currentBlaterVariant = BlasterVariant.QSMini;
            if (blaster != null)
            {
                Debug.DebugWriteLine(" ---- Open new database for: " + blaster.BlasterType);
                switch (blaster.BlasterType)
                {
                    case BlasterType.Portal:
                        _currentBlaterVariant = BlasterVariant.Portal;
                        break;

                    case BlasterType.LocalIR:
                        _currentBlaterVariant = BlasterVariant.LocalIR;
                        break;

                    case BlasterType.PCSimulation:
                    case BlasterType.IRBridge:
                        _currentBlaterVariant = BlasterVariant.QSMini;
                        break;
                }
            }
            else
            {
                if (this.HasLocalIRBlaster)
                {
                    _currentBlaterVariant = BlasterVariant.LocalIR;
                }
            }
            Debug.DebugWriteLine(" ---- Open new database for: " + _currentBlaterVariant);
            SwitchDatabase();
        }
        
        /// <summary>
        /// Needs a current blaster object and more than MINIMUMCODESETSCOUNTTOCHECK records. It
        /// sorts a copy of the records in ascending order of Usage and asks the blaster to delete
        /// the first MINIMUMCODESETSTOREMOVE. For example, with 20 records the two with the lowest
        /// Usage are deleted. It returns true if at least one delete succeeded; each failure or
        /// exception is logged on its own, so one does not stop the other.
        /// </summary>
        private bool RemoveLowUseCodesets()
        {
            bool removed = false;

            try
            {
                Logger.DebugWriteLine("removeLowUseCodesets...");
                if (this._currentBlaster != null && this._codesetUsages.Count > MINIMUMCODESETSCOUNTTOCHECK)
                {
                    List<CodesetRecord> codesets = new List<CodesetRecord>();
                    codesets.AddRange(this._codesetUsages);
                    codesets.Sort(new CodesetRecordComparer());
                    for (int i = 0; i < MINIMUMCODESETSTOREMOVE; i++)
                    {
                        CodesetRecord codesetRecord = codesets[i];
                        // Each delete takes the lock separately, so other blaster calls can run
                        // between the two deletions.
                        lock (this._lockBlaster)
                        {
                            try
                            {
                                if (this._currentBlaster.DeleteDownloadCode(DeviceTypeHelper.ConvertCodesetToBytes(codesetRecord.Codeset)))
                                {
                                    removed = true;
                                }
                                else
                                {
                                    Debug.WriteLine("DeleteDownloadCode failed: " + codesetRecord.Codeset);
                                }
                            }
                            catch (System.Exception e)
                            {
                                Debug.WriteLine(e.ToString());
                            }
                        }
                    }
                }
                // Refreshes the cache from the blaster whether or not anything was deleted, and
                // also when the count test failed.
                GetAllUpgradeCodes();
            }
            catch (System.Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
            return removed;
        }

        /// <summary>
        /// Selects each registered blaster in turn without switching the database, then clears it.
        /// A blaster object is cleared with MasterReset(ClearAll); the local blaster is cleared
        /// through BlasterService.MasterReset(0). For the blaster that was current when the call
        /// began, its DeviceManager devices are removed first. The earlier selection is not
        /// restored, so the last blaster that could be selected stays current.
        /// </summary>
        public void ResetBlasters()
        {
            try
            {
                // clean up all the blasters
                string currentBlaster = _currentBlasterName;
                foreach (string blaster in _blasters.Keys)
                {
                    // An entry whose selection fails is skipped entirely and is not reset.
                    if (SelectBlaster(blaster, false))
                    {
                        if (currentBlaster == blaster)
                        {
                            var configuration = DeviceManager.Singleton.GetConfiguration(_currentBlasterName);
                            if (configuration != null)
                            {
                                // The devices are copied into a new list first, so the loop does
                                // not enumerate the collection that RemoveDevice acts on.
                                List<Device> devices = new List<Device>(configuration);
                                foreach (Device device in devices)
                                {
                                    DeviceManager.Singleton.RemoveDevice(device, _currentBlasterName);
                                }
                            }
                        }

                        if (_currentBlaster != null)
                        {
                            _currentBlaster.MasterReset(FENTETROBlaster.MasterResetCommand.ClearAll);
                        }
                        else
                        {
                            // The local blaster has no object to reset, so this branch resets it
                            // through the service.
                            try
                            {
                                if (IsLocalBlaster())
                                {
                                    BlasterService blasterService = JavaServicesManager.Singleton.BlasterService;
                                    if (blasterService != null)
                                    {
                                        blasterService.MasterReset(0);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Debug.WriteLine("  Error on resetting devices: " + ex.ToString());
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.WriteLine("  Error on resetting devices: " + ex.ToString());
            }
        }

        /// <summary>
        /// CheckCodeset runs first so a codeset missing from the cache is downloaded before
        /// sending. The send goes through BlasterService: 0 gives OK, any other value gives
        /// DBERROR, and a missing service gives SERVICEERROR.
        /// </summary>
        private ServiceResult SendIRFunction(string codeset, int keyId, int duration, bool isMacro)
        {
            Logger.DebugWriteLine(string.Format("SendIRFunction: codeset {0}, keyId {1}, duration {2}, isMacro {3}", codeset, keyId, duration, isMacro));
            int result = this.CheckCodeset(codeset);
            ServiceResult statusCode = ServiceResult.ERROR;
            BlasterService blasterService = JavaServicesManager.Singleton.BlasterService;
            if (blasterService != null)
            {
                if (isMacro)
                {
                    result = blasterService.SendIRMacro(codeset, keyId);
                }
                else
                {
                    result = blasterService.SendIR(codeset, keyId, duration);
                }
                if (result == 0)
                {
                    statusCode = ServiceResult.OK;
                }
                else
                {
                    Debug.WriteLine("SendIR: Error - service result code = " + result);
                    statusCode = ServiceResult.DBERROR;
                }
            }
            else
            {
                Debug.WriteLine("SendIR: Error - no blaster service");
                statusCode = ServiceResult.SERVICEERROR;
            }
            // On any failure where the current blaster object reports NOVALIDCONNECTION, the
            // result becomes NOVALIDCONNECTION and HostNotAvailable subscribers receive the data
            // channel's name and id. The local blaster never takes this path, because its object
            // is null.
            if (statusCode != ServiceResult.OK &&
                _currentBlaster != null &&
                _currentBlaster.LastReturnStatusCode == FENTETROBlaster.BlasterReturnStatusCode.NOVALIDCONNECTION)
            {
                statusCode = ServiceResult.NOVALIDCONNECTION;
                if (_hostNotAvailable != null && _currentBlaster.DataComm != null)
                {
                    _hostNotAvailable(_currentBlaster.DataComm.Name, _currentBlaster.DataComm.CommId);
                }
            }
            return statusCode;
        }

        /// <summary>
        /// LocalIR opens the Quickset database, and QSMini and Portal open the QSMini database.
        /// Other variants, such as All, open neither, but SetupManager is told DatabaseOpened in
        /// every case.
        /// </summary>
        private void SwitchDatabase()
        {
            Logger.DebugWriteLine("######### Open Database for : " + _currentBlaterVariant);
            switch (_currentBlaterVariant)
            {
                case BlasterVariant.LocalIR:
                    JavaServicesManager.Singleton.OpenQuicksetDatabase();
                    break;

                case BlasterVariant.QSMini:
                    JavaServicesManager.Singleton.OpenQSMiniDatabase();
                    break;

                case BlasterVariant.Portal:
                    JavaServicesManager.Singleton.OpenQSMiniDatabase();
                    break;
            }
            SetupManager.Singleton.DatabaseOpened();
        }

        /// <summary>
        /// Sets _checkingStatus when a blaster object is current; a repeat call changes nothing.
        /// </summary>
        private void VerifyLockStatus()
        {
            if (this._currentBlaster != null && !this._checkingStatus)
            {
                this._checkingStatus = true;
            }
        }

        /// <summary>
        /// Pairs a codeset in short form with a usage count that serves as the sort key.
        /// </summary>
        private class CodesetRecord
        {
            public short Codeset;
            public int Usage;

            public CodesetRecord(short codeset)
            {
                Codeset = codeset;
            }
        }

        /// <summary>
        /// Orders records in ascending order of Usage, so the least-used come first. Equal usages
        /// compare as 0, and List.Sort is not stable, so their relative order is not fixed.
        /// </summary>
        private class CodesetRecordComparer : IComparer<CodesetRecord>
        {
            public int Compare(CodesetRecord codeset1, CodesetRecord codeset2)
            {
                int result = 0;
                if (codeset1.Usage > codeset2.Usage)
                {
                    result = 1;
                }
                else if (codeset1.Usage < codeset2.Usage)
                {
                    result = -1;
                }
                return result;
            }
        }

        /// <summary>
        /// Reuses a registered blaster of the same name when its data channel address equals
        /// apIpAddress; otherwise it removes that entry and may create a new IRBridge
        /// UEISDKBlaster. Creation needs a non-empty address that differs from this device's own
        /// address, and the current blaster is disconnected first. It returns false when nothing
        /// became current. Each successful path opens the database and refreshes codesets.
        /// </summary>
        public bool AddIPBlaster(string name, string apIpAddress, FENTETRO.Nevo.Config.BlasterVariant blasterVarian, bool irKeepAlive)
        {
            bool done = false;
            FENTETROBlaster blaster = null;

            Debug.DebugWriteLine("---------- AddIPBlaster: " + name + " - " + apIpAddress + " IRKeepAlive: " + irKeepAlive);
            this._blasters.TryGetValue(name, out blaster);
            if (blaster != null)
            {
                // A blaster without a data channel counts as having a different address and is
                // replaced.
                if (blaster.DataComm == null || String.Compare(blaster.DataComm.Address, apIpAddress) != 0)
                {
                    Debug.DebugWriteLine("---------- Remove blaster: " + name + " - " + apIpAddress);
                    this.RemoveIPBlaster(name);
                    blaster = null;
                }
            }

            if (blaster == null)
            {
                // An empty address, or one equal to this device's own address, creates nothing, so
                // the method returns false.
                if (!String.IsNullOrEmpty(apIpAddress) && apIpAddress != NevoWiFiManager.GetLocalAddress())
                {
                    if (this._currentBlaster != null)
                    {
                        this._currentBlaster.Disconnect(true);
                        this._currentBlaster = null;
                        this._currentBlasterName = String.Empty;
                    }
                    blaster = new UEISDKBlaster(name, BlasterType.IRBridge);
                    blaster.IRKeepAlive = irKeepAlive;
                    this._blasters.Add(name, blaster);

                    this._currentBlaster = blaster;
                    this._currentBlasterName = name;
                    done = true;
                }
            }
            else if (blaster != null)
            {
                this._currentBlaster = blaster;
                this._currentBlasterName = name;
                done = true;
            }


            if (done && blaster != null)
            {
                this.OpenDatabase(blaster);
                this.GetAllUpgradeCodes();
            }
            return done;
        }

        /// <summary>
        /// Returns false for a null peripheral and true otherwise. The entry is keyed by UUID text,
        /// and any existing non-null entry is disposed through RemoveIPBlaster. The current blaster
        /// is disconnected, and SetupService.SelectBlaster is called with the UUID without checking
        /// its result. A Portal-type UEISDKBlaster with IRKeepAlive on is then registered and made
        /// current, and the database and codesets follow.
        /// </summary>
        public bool AddBLEBlaster(BLEPeripheral Peripheral)
        {
            FENTETROBlaster blaster = null;
            bool done = false;

            if (Peripheral == null)
            {
                return false;
            }

            Debug.DebugWriteLine("---------- BlasterManager.AddBLEBlaster: " + Peripheral.Name + " " + Peripheral.UUIDText);
            this._blasters.TryGetValue(Peripheral.UUIDText, out blaster);
            if (blaster != null)
            {
                // Detaches the data channel before disposal when it points at the same UUID.
                if (blaster.DataComm != null && String.Compare(blaster.DataComm.Address, Peripheral.UUIDText) == 0)
                {
                    blaster.SetDataComm(null);
                }
                Debug.DebugWriteLine("---------- Remove BLE blaster: " + Peripheral.Name + " - " + Peripheral.UUIDText);
                this.RemoveIPBlaster(Peripheral.UUIDText);
                blaster = null;
            }

            if (this._currentBlaster != null)
            {
                this._currentBlaster.Disconnect(true);
                this._currentBlaster = null;
                this._currentBlasterName = String.Empty;
            }

            // connect the blaster
            JavaServicesManager.Singleton.SetupService.SelectBlaster(JavaServicesManager.Singleton.Session, JavaServicesManager.Singleton.AuthenticationKey, Peripheral.UUIDText);

            blaster = new UEISDKBlaster(Peripheral.UUIDText, BlasterType.Portal);
            blaster.IRKeepAlive = true;

            // RemoveIPBlaster skips null values, so an entry may still exist here; removing it
            // first keeps Add from throwing on a duplicate key.
            this._blasters.Remove(Peripheral.UUIDText);
            this._blasters.Add(Peripheral.UUIDText, blaster);
            this._currentBlaterVariant = BlasterVariant.Portal;
            this._currentBlaster = blaster;
            this._currentBlasterName = Peripheral.UUIDText;
            done = true;

            if (blaster != null)
            {
                this._currentBlaster = blaster;
                done = true;
            }

            if (done && blaster != null)
            {
                this.OpenDatabase(blaster);
                this.GetAllUpgradeCodes();
            }

            return done;
        }

        /// <summary>
        /// Tries an SDK selection by MAC first and returns at once on success. Otherwise it
        /// disconnects the current blaster, clears the selection and falls back to AddIPBlaster,
        /// with the MAC as registry name. An empty MAC returns false with nothing selected.
        /// </summary>
        public bool AddIRBridge(string mac, string ipAddress, FENTETRO.Nevo.Config.BlasterVariant blasterVariant, bool irKeepAlive)
        {
            Debug.DebugWriteLine("---------- Add IP Bridge: " + mac + "KeepAlive: " + irKeepAlive);
            // Any successful selection path calls OpenDatabase, which overwrites this value; it
            // persists only when every selection attempt fails.
            this._currentBlaterVariant = blasterVariant;
            bool found = this.AndroidSelectIRBlaster(mac, irKeepAlive);
            if (found) return found;

            if (this._currentBlaster != null)
            {
                this._currentBlaster.Disconnect(true);
                this._currentBlaster = null;
                this._currentBlasterName = String.Empty;
            }

            if (!String.IsNullOrEmpty(mac))
            {
                return this.AddIPBlaster(mac, ipAddress, blasterVariant, irKeepAlive);
            }

            return false;
        }

        /// <summary>
        /// Registers the null LOCALIRBLASTER entry and makes the local blaster current only the
        /// first time; if the entry is already registered, the selection is left unchanged. It
        /// returns true in all cases and opens no database, so Reset and ResetWithoutMasterReset
        /// call OpenDatabase(null) afterwards.
        /// </summary>
        public bool AddLocalBlaster()
        {
            if (!this._blasters.ContainsKey(LOCALIRBLASTER))
            {
                this._blasters.Add(LOCALIRBLASTER, null);
                this._currentBlasterName = LOCALIRBLASTER;
                this._currentBlaster = null;

            }
            return true;
        }

        /// <summary>
        /// Delegates to ResetWithoutMasterReset, so blasters are disposed without being cleared,
        /// and a registered local blaster is added back and selected again.
        /// </summary>
        public void Dispose()
        {
            this.ResetWithoutMasterReset();
        }

        /// <summary>
        /// Disposes each non-null blaster and empties the registry and both codeset caches without
        /// clearing any blaster. The local flag is read before Clear, because Clear removes the
        /// key. When the local blaster existed, it is restored, selected, given a database and
        /// refreshed. The UCESetopBox entry is not restored here; GetUCEConfiguration and
        /// GetUCEFirmwareVersion recreate it when called.
        /// </summary>
        public void ResetWithoutMasterReset()
        {
            bool hasLocalIRBlaster = this.HasLocalIRBlaster;
            foreach (KeyValuePair<string, FENTETROBlaster> pair in this._blasters)
            {
                if (pair.Value != null)
                {
                    pair.Value.Dispose();
                }
            }
            this._blasters.Clear();
            this._codesets = new List<short>();
            this._codesetUsages = new List<CodesetRecord>();
            if (hasLocalIRBlaster)
            {
                this.AddLocalBlaster();
                // The LOCALIRBLASTER key already maps to null again, so a successful SDK selection
                // here sets _currentBlaster to null, which is what IsLocalBlaster requires.
                this.AndroidSelectIRBlaster(LOCALIRBLASTER, false); 
                // With the local key registered again, a null blaster makes OpenDatabase choose
                // the LocalIR variant.
                this.OpenDatabase(null);
                this.GetAllUpgradeCodes();
            }

        }

        /// <summary>
        /// Behaves like ResetWithoutMasterReset, except that ResetBlasters first clears every
        /// blaster and removes the devices of the blaster that was current. The local flag is
        /// captured first, so a registered local blaster is restored afterwards.
        /// </summary>
        public void Reset()
        {
            // ResetBlasters selects and resets each blaster before it is disposed.
            bool hasLocalIRBlaster = this.HasLocalIRBlaster;
            ResetBlasters();
            foreach (KeyValuePair<string, FENTETROBlaster> pair in this._blasters)
            {
                if (pair.Value != null)
                {
                    pair.Value.Dispose();
                }
            }
            this._blasters.Clear();
            this._codesets = new List<short>();
            this._codesetUsages = new List<CodesetRecord>();
            if (hasLocalIRBlaster)
            {
                this.AddLocalBlaster();
                this.AndroidSelectIRBlaster(LOCALIRBLASTER, false);
                this.OpenDatabase(null);
                this.GetAllUpgradeCodes();
            }
        }

        /// <summary>
        /// codesetData must be non-null, because its Length is read for the log line. A download
        /// status of 0 gives OK; a non-zero status or a missing service gives DBERROR. On success
        /// the cache is refreshed, which changes nothing while the local blaster is selected,
        /// because it has no object.
        /// </summary>
        public ServiceResult Download(string codeset, byte[] codesetData)
        {
            ServiceResult result = ServiceResult.ERROR;

            Debug.WriteLine("############BlasterManager: DownloadCodeset: " + codeset + " Size: " + codesetData.Length);
            BlasterService blasterService = JavaServicesManager.Singleton.BlasterService;
            if (blasterService != null)
            {
                Debug.WriteLine("############BlasterManager: blaster service is not null ");
                int downloadStatus = blasterService.Download(codeset, codesetData);
                Debug.WriteLine("############BlasterManager: result = " + downloadStatus);
                if (downloadStatus == 0)
                {
                    result = ServiceResult.OK;
                }
                else
                {
                    result = ServiceResult.DBERROR;
                    Debug.WriteLine("Failed download to blaster: " + codeset);
                }
            }
            else
            {
                Debug.WriteLine("############BlasterManager: blaster service is null !!!!!!!!!!!!!!");
                result = ServiceResult.DBERROR;
            }

            if (result == ServiceResult.OK)
            {
                GetAllUpgradeCodes();
            }
            return result;
        }

        /// <summary>
        /// The codeset must be non-empty. Codesets starting with 'O' report OK without any
        /// download. Data comes from SetupManager; missing data or a missing binary gives
        /// CODESETNOTDOWNLOADED, and otherwise the result of Download is returned.
        /// </summary>
        public ServiceResult DownloadCodeset(string codeset)
        {
            ServiceResult result = ServiceResult.ERROR;
            if (codeset[0] == 'O')
            {
                return ServiceResult.OK;
            }

            FENTETRO.Nevo.Config.BlasterBinary codesetData = this._SetupManager.GetCodesetData(codeset);
            if (codesetData != null && codesetData.Binary != null)
            {
                result = Download(codeset, codesetData.Binary);
            }
            else
            {
                result = ServiceResult.CODESETNOTDOWNLOADED;  // Say that the download failed!
            }
            return result;
        }

        /// <summary>
        /// A null list gives an empty list, and codesets without data are skipped; the output keeps
        /// the input order. Codesets already present get their KeyMap set. Missing ones are
        /// downloaded and get a KeyMap only when the download succeeds, but they are added to the
        /// output either way.
        /// </summary>
        public List<FENTETRO.Nevo.Config.BlasterBinary> GetAllBlasterBinaries(List<string> codesets)
        {
            List<FENTETRO.Nevo.Config.BlasterBinary> codesetDatas = new List<FENTETRO.Nevo.Config.BlasterBinary>();
            if (codesets != null)
            {
                foreach (string codeset in codesets)
                {
                    FENTETRO.Nevo.Config.BlasterBinary codesetData = SetupManager.Singleton.GetCodesetData(codeset);
                    if (codesetData != null)
                    {
                        if (!HasCodeset(codeset))
                        {
                            if (Download(codeset, codesetData.Binary) == ServiceResult.OK)
                            {
                                codesetData.KeyMap = this.GetKeyMap(codeset);
                            }
                        }
                        else
                        {
                            codesetData.KeyMap = this.GetKeyMap(codeset);
                        }
                        codesetDatas.Add(codesetData);
                    }
                }
            }
            return codesetDatas;
        }

        /// <summary>
        /// A null input gives null; otherwise labels[i] is the label for functionIds[i].
        /// </summary>
        public string[] GetAllFunctionLabels(int[] functionIds)
        {
            string[] labels = null;
            if (functionIds != null)
            {
                labels = new string[functionIds.Length];
                for (int i = 0; i < functionIds.Length; i++)
                {
                    labels[i] = KeyEditManager.Singleton.GetResourceFunctionLabel(functionIds[i]);
                }
            }
            return labels;
        }

        /// <summary>
        /// Returns 1 when no blaster object is current, including while the local blaster is
        /// selected, and 0 otherwise, even if the listing threw. The usage records are cleared
        /// before the list is read. If the blaster returns null, _codesets keeps its old contents
        /// while _codesetUsages stays empty. For example, a returned list of two IDs gives two
        /// records, each with Usage 0.
        /// </summary>
        public int GetAllUpgradeCodes()
        {
            int result = 1;
            if (_currentBlaster != null)
            {
                lock (this._lockBlaster)
                {
                    try
                    {
                        List<short> codesets = _currentBlaster.ListAllUpgradeCodes();
                        _codesetUsages = new List<CodesetRecord>();
                        if (codesets != null)
                        {
                            _codesets = codesets;
                            foreach (short codeset in _codesets)
                            {
                                _codesetUsages.Add(new CodesetRecord(codeset)); 
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Debug.WriteLine(ex.ToString());
                    }
                }
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Returns null for a null or empty name, for an unknown name, and for the local entry,
        /// whose value is null.
        /// </summary>
        public FENTETROBlaster GetBlaster(string name)
        {
            FENTETROBlaster blaster = null;
            if (!String.IsNullOrEmpty(name))
            {
                this._blasters.TryGetValue(name, out blaster);
            }
            return blaster;
        }
        /// <summary>
        /// Returns the address when the entry's data channel is a UDPDataComm. Any other registered
        /// entry, including the null local one, reports LOCALIRBLASTER, and an unregistered name
        /// gives an empty string.
        /// </summary>
        public string GetBlasterIPAddress(string name)
        {
            string result = String.Empty;
            FENTETROBlaster blaster = null;
            if (this._blasters.TryGetValue(name, out blaster))
            {
                if (blaster != null && blaster.DataComm is UDPDataComm)
                {
                    result = blaster.DataComm.Address;
                }
                else
                {
                    result = LOCALIRBLASTER;
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the version from SetupService, as CurrentBlasterVersion does for the local
        /// blaster, without using name. The result is empty when there is no service.
        /// </summary>
        public string GetBlasterVersion(string name)
        {
            string versionString = String.Empty;
            SetupService service = JavaServicesManager.Singleton.SetupService;
            if (service != null)
            {
                versionString = service.GetBlasterVersion();
            }
            return versionString;
        }

        /// <summary>
        /// Makes up to two attempts and stops at the first non-empty map. Each attempt prefers
        /// BlasterService and asks the current blaster object, under the lock, only when no service
        /// exists. The result is null, or whatever the service returned, when both attempts fail.
        /// </summary>
        public int[] GetKeyMap(string codeset)
        {
            int[] keyMap 
                = null;
            Logger.DebugWriteLine("GetKeyMap");
            for (int i = 0; i < 2; i++)
            {
                BlasterService blasterService = JavaServicesManager.Singleton.BlasterService;
                if (blasterService != null)
                {
                    keyMap = blasterService.GetKeyMap(codeset);
                }
                else if (this._currentBlaster != null)
                {
                    lock (this._lockBlaster)
                    {
                        try
                        {
                            byte[] codesetBytes = DeviceTypeHelper.ConvertCodesetToBytes(codeset);
                            List<byte> keys = this._currentBlaster.GetKeyMap(codesetBytes);
                            if (keys != null && keys.Count > 0)
                            {
                                keyMap = new int[keys.Count];
                                int idx = 0;
                                foreach (byte key in keys)
                                {
                                    // Each byte becomes an int in the range 0 to 255; for example,
                                    // 0xFF is stored as 255.
                                    keyMap[idx++] = (key & 0xff);
                                }
                            }
                            else
                            {
                                Debug.WriteLine("No key map found for " + codeset);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Debug.WriteLine(ex.ToString());
                        }
                    }
                }
                if (keyMap != null && keyMap.Length > 0)
                {
                    break;
                }
            }
            return keyMap;
        }

        /// <summary>
        /// Recreates the UCESetopBox entry when it is missing, for example after Reset has emptied
        /// the registry. The cast throws InvalidCastException if the entry under that name is not a
        /// UCEBlaster.
        /// </summary>
        public string GetUCEConfiguration()
        {
            string result = string.Empty;
            FENTETROBlaster uceBlaster = null;
            if (!this._blasters.TryGetValue("UCESetopBox", out uceBlaster))
            {
                uceBlaster = new UCEBlaster(new UCETCPDataComm(UCEBlaster.UCEAddress, "UCESetopBox", UCEBlaster.UCEPort));
                this._blasters.Add("UCESetopBox", uceBlaster);
            }
            return ((UCEBlaster)uceBlaster).GetConfiguration();
        }

        /// <summary>
        /// Returns an empty string when the entry is missing or is not a UCEBlaster; unlike
        /// GetUCEConfiguration, it does not recreate the entry.
        /// </summary>
        public string GetUCECurrentMode()
        {
            string currentModeJSON = string.Empty;
            FENTETROBlaster uceBlaster = null;
            if (this._blasters.TryGetValue("UCESetopBox", out uceBlaster))
            {
                if (uceBlaster is UCEBlaster)
                {
                    currentModeJSON = ((UCEBlaster)uceBlaster).GetCurrentMode();
                }
            }
            return currentModeJSON;
        }

        /// <summary>
        /// Recreates the entry the same way GetUCEConfiguration does, and its cast carries the same
        /// condition.
        /// </summary>
        public string GetUCEFirmwareVersion()
        {
            string result = string.Empty;
            FENTETROBlaster uceBlaster = null;
            if (!this._blasters.TryGetValue("UCESetopBox", out uceBlaster))
            {
                uceBlaster = new UCEBlaster(new UCETCPDataComm(UCEBlaster.UCEAddress, "UCESetopBox", UCEBlaster.UCEPort));
                this._blasters.Add("UCESetopBox", uceBlaster);
            }
            return ((UCEBlaster)uceBlaster).GetFirmwareVersion();
        }

        /// <summary>
        /// With a service, a return of 0 means the codeset is present. Without one, the short form
        /// is looked up in the cache that GetAllUpgradeCodes and CheckCodeset keep.
        /// </summary>
        public bool HasCodeset(string codeset)
        {
            BlasterService blasterService = JavaServicesManager.Singleton.BlasterService;
            if (blasterService != null)
            {
                return blasterService.HasCodeset(codeset) == 0;
            }
            else
            {
                short codesetShort = DeviceTypeHelper.ConvertCodesetToShort(codeset);
                return _codesets.Contains(codesetShort);
            }
        }

        /// <summary>
        /// Reports the blaster as locked when no BlasterService exists.
        /// </summary>
        public bool IsLocked()
        {
            bool result = true;
            BlasterService blasterService = JavaServicesManager.Singleton.BlasterService;
            if (blasterService != null)
            {
                result = blasterService.IsLocked();
            }
            return result;
        }

        /// <summary>
        /// A null or empty codeset returns null. When the data has a binary, a missing codeset is
        /// downloaded, then the method waits 300 ms and reads the key map into KeyMap. The download
        /// result is not checked, so the key map is read even after a failed download. Data without
        /// a binary is returned with its KeyMap untouched.
        /// </summary>
        public FENTETRO.Nevo.Config.BlasterBinary LoadCodeset(string codeset)
        {
            FENTETRO.Nevo.Config.BlasterBinary codesetData = null;
            if (!String.IsNullOrEmpty(codeset))
            {
                codesetData = SetupManager.Singleton.GetCodesetData(codeset);
                if (codesetData != null && codesetData.Binary != null)
                {
                    if (!HasCodeset(codeset))
                    {
                        Download(codeset, codesetData.Binary);
                        Thread.Sleep(300);
                    }
                    codesetData.KeyMap = this.GetKeyMap(codeset);
                }
            }
            return codesetData;
        }

        /// <summary>
        /// Selects the named blaster with a database switch, and the selection stays in place
        /// afterwards. The reset runs only if that selection made the name current, and a service
        /// result of 0 returns true.
        /// </summary>
        public bool MasterReset(string blaster)
        {
            bool done = false;
            this.SelectBlaster(blaster, true);
            if (this._currentBlasterName == blaster)
            {
                BlasterService blasterService = JavaServicesManager.Singleton.BlasterService;
                if (blasterService != null)
                {
                    done = blasterService.MasterReset(0) == 0;
                }
            }
            return done;
        }

        /// <summary>
        /// Codesets starting with 'O' return OK without calling the service. A result of 0 gives
        /// OK, a non-zero result SERVICEERROR and a missing service DBERROR; success refreshes the
        /// cache.
        /// </summary>
        public ServiceResult RemoveCodeset(string codeset)
        {
            ServiceResult result = ServiceResult.ERROR;
            if (codeset[0] == 'O')
            {
                return ServiceResult.OK;
            }

            BlasterService blasterService = JavaServicesManager.Singleton.BlasterService;
            if (blasterService != null)
            {
                if (blasterService.RemoveCodeset(codeset) == 0)
                {
                    result = ServiceResult.OK;
                }
                else
                {
                    result = ServiceResult.SERVICEERROR;
                }
            }
            else
            {
                result = ServiceResult.DBERROR;
            }
            if (result == ServiceResult.OK)
            {
                GetAllUpgradeCodes();
            }
            return result;
        }

        /// <summary>
        /// Never removes LOCALIRBLASTER and skips entries whose value is null. The blaster is
        /// disposed before removal, and the selection is cleared when it was current. It returns
        /// true only when an entry was removed.
        /// </summary>
        public bool RemoveIPBlaster(string name)
        {
            bool done = false;
            FENTETROBlaster blaster = null;
            if (name != LOCALIRBLASTER && this._blasters.TryGetValue(name, out blaster) && blaster != null)
            {
                blaster.Dispose();
                blaster = null;
                this._blasters.Remove(name);
                if (name == this._currentBlasterName)
                {
                    this._currentBlasterName = String.Empty;
                    this._currentBlaster = null;
                }
                done = true;
            }
            return done;
        }

        /// <summary>
        /// A non-zero service result leaves ERROR and a missing service gives DBERROR; the codeset
        /// cache is not refreshed here.
        /// </summary>
        public ServiceResult RemoveUnusedCodes(List<string> codesets)
        {
            ServiceResult result = ServiceResult.ERROR;
            BlasterService blasterService = JavaServicesManager.Singleton.BlasterService;
            if (blasterService != null)
            {
                if (blasterService.RemoveUnusedCodes(codesets) == 0)
                {
                    result = ServiceResult.OK;
                }
            }
            else
            {
                result = ServiceResult.DBERROR;
            }
            return result;
        }

        /// <summary>
        /// Tries the SDK selection first; when that succeeds, the name is already current with its
        /// database and codes refreshed, whatever switchDB says. Otherwise a registered name
        /// becomes current, and the database and codes switch only when switchDB is true. An empty
        /// name with no local blaster clears the selection and returns true, and an unregistered
        /// name returns false.
        /// </summary>
        public bool SelectBlaster(string name, bool switchDB)
        {
            bool result = false;
            FENTETROBlaster blaster = null;

            result = AndroidSelectIRBlaster(name);

            if (!string.IsNullOrEmpty(name) || this.HasLocalIRBlaster)
            {
                if (!result && this._blasters.TryGetValue(name, out blaster))
                {
                    this._currentBlaster = blaster;
                    this._currentBlasterName = name;
                    if (switchDB)
                    {
                        this.OpenDatabase(blaster);
                        this.GetAllUpgradeCodes();
                    }
                    result = true;
                }
            }
            else
            {
                this._currentBlaster = null;
                this._currentBlasterName = String.Empty;
                result = true;
            }

            return result;
        }

        public ServiceResult SendIR(string codeset, int keyId, int duration)
        {
            return SendIRFunction(codeset, keyId, duration, false);
        }

        /// <summary>
        /// Passes a duration of 0, which the macro path in SendIRFunction does not use.
        /// </summary>
        public ServiceResult SendIRMacro(string codeset, int keyId)
        {
            return SendIRFunction(codeset, keyId, 0, true);
        }

        /// <summary>
        /// Returns ERROR when there is no service, SERVICEERROR for a non-zero result and OK for 0.
        /// </summary>
        public ServiceResult StopIR()
        {
            ServiceResult result = ServiceResult.ERROR;
            BlasterService blasterService = JavaServicesManager.Singleton.BlasterService;
            if (blasterService != null)
            {
                result = ServiceResult.SERVICEERROR;
                if (blasterService.StopIR() == 0)
                {
                    result = ServiceResult.OK;
                }
            }
            return result;
        }

        /// <summary>
        /// Only disconnects; the UCESetopBox entry stays registered.
        /// </summary>
        public void UCEDisconnect()
        {
            FENTETROBlaster uceBlaster = null;
            if (this._blasters.TryGetValue("UCESetopBox", out uceBlaster))
            {
                if (uceBlaster is UCEBlaster)
                {
                    uceBlaster.Disconnect(true);
                }
            }
        }

        public void UCEResetCachedData()
        {
            FENTETROBlaster uceBlaster = null;
            if (this._blasters.TryGetValue("UCESetopBox", out uceBlaster))
            {
                if (uceBlaster is UCEBlaster)
                {
                    ((UCEBlaster)uceBlaster).ResetCachedData();
                }
            }
        }

        /// <summary>
        /// Returns false when the UCESetopBox entry is missing or is not a UCEBlaster.
        /// </summary>
        public bool UCESwitchMode(int modeKey, string modeName)
        {
            bool done = false;
            FENTETROBlaster uceBlaster = null;
            if (this._blasters.TryGetValue("UCESetopBox", out uceBlaster))
            {
                if (uceBlaster is UCEBlaster)
                {
                    done = ((UCEBlaster)uceBlaster).SwitchMode(modeKey, modeName);
                }
            }
            return done;
        }

        /// <summary>
        /// Null handlers are ignored on add, and removal happens only when a handler is present.
        /// Handlers are stored in _hostNotAvailable, which SendIRFunction raises.
        /// </summary>
        public event HostNotAvailable HostNotAvailableEvent
        {
            add
            {
                if (value != null)
                {
                    this._hostNotAvailable += value;
                }
            }
            remove
            {
                if (value != null && this._hostNotAvailable != null)
                {
                    this._hostNotAvailable -= value;
                }
            }
        }
        private event HostNotAvailable _hostNotAvailable;

        /// <summary>
        /// Acts only when a blaster object is current, so a local or empty selection is left as it
        /// is. It sets the variant to All, for which SwitchDatabase would open no database, though
        /// this method does not call it.
        /// </summary>
        public void ClearCurrentBrasterForDemoMode()
        {
            if (_currentBlaster != null)
            {
                _currentBlaster.Disconnect(true);
                _currentBlaster = null;
                _currentBlasterName = String.Empty;
                _currentBlaterVariant = BlasterVariant.All;
            }
        }
        /// <summary>
        /// Calls SDK selection with the current session; if it returns 6, the call is repeated once
        /// with the session from RenewSession. A result of 0 reuses the registered entry or
        /// registers a new IRBridge UEISDKBlaster, then makes it current and refreshes the database
        /// and codes. Any other result or an exception returns false and leaves the selection
        /// unchanged. For LOCALIRBLASTER the entry is null, so the current blaster becomes null.
        /// </summary>
        public bool AndroidSelectIRBlaster(string name)
        {
            bool result = false;

            SetupService setupService = JavaServicesManager.Singleton.SetupService;

            if (setupService != null)
            {
                try
                {
                    int selectResult = setupService.SelectBlaster(JavaServicesManager.Singleton.Session, JavaServicesManager.Singleton.AuthenticationKey, name);

                    if (selectResult == 6)
                    {
                        selectResult =setupService.SelectBlaster(JavaServicesManager.Singleton.RenewSession(), JavaServicesManager.Singleton.AuthenticationKey, name);
                    }

                    if (selectResult == 0)
                    {
                        FENTETROBlaster blaster = null;
                        if (!this._blasters.TryGetValue(name, out blaster))
                        {
                            blaster = new UEISDKBlaster(name, BlasterType.IRBridge);
                            this._blasters.Add(name, blaster);
                        }

                        this._currentBlaster = blaster;
                        this._currentBlasterName = name;
                        this.OpenDatabase(blaster);
                        this.GetAllUpgradeCodes();

                        Debug.DebugWriteLine(" QS SDK Select Blaster: " + name);
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// Works like the single-argument overload, but sets the keep-alive flag only on a blaster
        /// it creates; registered blasters keep their own flag.
        /// </summary>
        public bool AndroidSelectIRBlaster(string name, bool irKeepAlive)
        {
            bool result = false;

            SetupService setupService = JavaServicesManager.Singleton.SetupService;

            if (setupService != null)
            {
                try
                {
                    int selectResult = setupService.SelectBlaster(JavaServicesManager.Singleton.Session, JavaServicesManager.Singleton.AuthenticationKey, name);

                    if (selectResult == 6)
                    {
                        selectResult = setupService.SelectBlaster(JavaServicesManager.Singleton.RenewSession(), JavaServicesManager.Singleton.AuthenticationKey, name);
                    }

                    if (selectResult == 0)
                    {
                        FENTETROBlaster blaster = null;
                        if (!this._blasters.TryGetValue(name, out blaster))
                        {
                            blaster = new UEISDKBlaster(name, BlasterType.IRBridge);
                            blaster.IRKeepAlive = irKeepAlive;
                            this._blasters.Add(name, blaster);
                        }

                        this._currentBlaster = blaster;
                        this._currentBlasterName = name;
                        this.OpenDatabase(blaster);
                        this.GetAllUpgradeCodes();

                        Debug.DebugWriteLine(" QS SDK Select Blaster: " + name + " KeepAlive: " + irKeepAlive);
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }
            return result;
        }


        /// <summary>
        /// Uses the same retry, but a name that is not yet registered gets a Portal-type
        /// UEISDKBlaster, so OpenDatabase chooses the Portal variant. An existing entry keeps its
        /// type, and the variant follows that type.
        /// </summary>
        public bool AndroidSelectPortalBlaster(string name)
        {
            bool result = false;
            SetupService setupService = JavaServicesManager.Singleton.SetupService;

            if (setupService != null)
            {
                try
                {
                    int selectResult = setupService.SelectBlaster(JavaServicesManager.Singleton.Session, JavaServicesManager.Singleton.AuthenticationKey, name);

                    if (selectResult == 6)
                    {
                        selectResult = setupService.SelectBlaster(JavaServicesManager.Singleton.RenewSession(), JavaServicesManager.Singleton.AuthenticationKey, name);
                    }

                    if (selectResult == 0)
                    {
                        FENTETROBlaster blaster = null;
                        if (!this._blasters.TryGetValue(name, out blaster))
                        {
                            blaster = new UEISDKBlaster(name, BlasterType.Portal);
                            this._blasters.Add(name, blaster);
                        }

                        this._currentBlaster = blaster;
                        this._currentBlasterName = name;
                        this.OpenDatabase(blaster);
                        this.GetAllUpgradeCodes();

                        Debug.DebugWriteLine(" QS SDK Select Blaster: " + name);
                        result = true;
                    }
                }
                catch (System.Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// Both out parameters get new objects first, then the service call overwrites them.
        /// BlasterService must exist, because there is no null check.
        /// </summary>
        public bool GetKeyMacro(out Protocol.RemoteAPI.KeyMacro powerKey, out Protocol.RemoteAPI.USER_RECORD powerUserRecord)
        {
            powerKey = new Protocol.RemoteAPI.KeyMacro();
            powerUserRecord = new Protocol.RemoteAPI.USER_RECORD();

            return JavaServicesManager.Singleton.BlasterService.GetKeyMacro(out powerKey, out powerUserRecord);
        }

        /// <summary>
        /// Passes straight to BlasterService; a missing service throws NullReferenceException.
        /// </summary>
        public string[] GetModeLockedDevices()
        {
            return JavaServicesManager.Singleton.BlasterService.GetModeLockedDevices();
        }

        /// <summary>
        /// Passes straight to BlasterService; a missing service throws NullReferenceException.
        /// </summary>
        public List<string> ExtractPowerDevices()
        {
            return JavaServicesManager.Singleton.BlasterService.ExtractPowerDevices();
        }

        /// <summary>
        /// Any exception, including one from a missing service, makes the result false.
        /// </summary>
        public bool SetupPortalKeys(string volume, string channel, string transport, List<string> PowerToggles)
        {
            bool success = false;
            BlasterService blasterService = JavaServicesManager.Singleton.BlasterService;

            try
            {
                success = blasterService.SetupPortalKeys(volume, channel, transport, PowerToggles);
            }
            catch (Exception exception)
            {
                Debug.DebugWriteLine(exception.ToString());
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Passes straight to BlasterService; a missing service throws NullReferenceException.
        /// </summary>
        public string GetReleaseVersion()
        {
            return JavaServicesManager.Singleton.BlasterService.GetReleaseVersion();
        }

        /// <summary>
        /// A null buffer returns false without calling the service, and any exception during the
        /// update also gives false.
        /// </summary>
        public bool SendOTA(byte[] buffer)
        {
            bool success = false;
            try
            {
                if (buffer != null)
                {
                    success = JavaServicesManager.Singleton.BlasterService.OTAUpdate(buffer);
                }
            }
            catch (Exception e)
            {
                success = false;
                Debug.WriteLine(e.ToString());
            }
            return success;
        }
    }

}
