/*
 * Keeps an in-memory device list and mirrors add, remove, read and sync operations onto the
 * blaster that a target name resolves to. Each public method looks the target up through
 * BlasterManager and branches on its DataComm.CommType. The local path uses the Quickset and setup
 * services from JavaServicesManager. A TCP blaster is read through its upgrade code list, and a
 * WiFi Direct OzmoBlaster is driven through codeset downloads and mode setup records.
 * GetConfiguration and SyncConfiguration replace _devices, and add and remove grow or trim it, so
 * HasCodeset reflects the latest of these calls. Conversion helpers move between Device and
 * QuicksetDevice, carrying the code set in Tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.DataType;
using FENTETRO.NevoCommon.Interfaces;
using FENTETRO.Nevo.Config;
using FENTETRO.Services.Blaster;
using FENTETRO.Services.Protocol.RemoteAPI;

namespace FENTETRO.Services
{
	/// <summary>
	/// A Proxy class to support accessing devices
	/// </summary>
	public class DeviceManager : IDeviceManager
	{
		/// <summary>
		/// Shared instance, created on the first read of Singleton; the public constructor still
		/// allows separate instances, each with its own device list and record cache.
		/// </summary>
		static DeviceManager _singleton;
		static public DeviceManager Singleton
		{
			get
			{
				if (_singleton == null)
				{
					_singleton = new DeviceManager();
				}
				return _singleton;
			}
		}

        /// <summary>
        /// Devices from the last read or sync, plus later adds and removes. GetConfiguration can
        /// set it to null, which is why the add paths recreate the list before adding.
        /// </summary>
        private List<Device> _devices = new List<Device>();
        /// <summary>
        /// Mode setup records last read from a WiFi Direct blaster, filled through the out argument
        /// of GetModeSetupRecords; WiFiDirectRemoveDevice searches them for the device's code set.
        /// </summary>
        private List<REC_MODE_SETUP> _currentRemoteModeRecords = null;

		public DeviceManager()
		{
		}

		#region public methods

        /// <summary>
        /// Adds a device
        /// </summary>
        public ServiceResult AddDevice(Device device, string target)
        {
            ServiceResult result = ServiceResult.Failed;
            FENTETROBlaster blaster = BlasterManager.Singleton.GetBlaster(target);
            // An empty target, the literal LOCALIR, or the name of the current blaster goes
            // through the Quickset service; any other target is handled by its blaster's
            // connection type.
            if ((string.IsNullOrEmpty(target)) || (target == "LOCALIR") || (BlasterManager.Singleton.CurrentBlasterName == target))
            {
                //add to Quickset first
                QuicksetService qsService = JavaServicesManager.Singleton.QuicksetService;
                if (qsService != null)
                {
                    Logger.DebugWriteLine(" ------ Adding device to Quickset service...");
                    // The type name comes from the first letter of the code set, so CodeSet must
                    // be non-empty here or Substring throws.
                    string dtName = DeviceTypeHelper.GetDeviceTypeName(device.CodeSet.Substring(0, 1));
                    // A non-null reply from the service counts as added, and only then is the
                    // device cached; a null Quickset service leaves the result Failed.
                    if (qsService.AddDeviceWithModel(JavaServicesManager.Singleton.AuthenticationKey, dtName, device.Label, device.CodeSet, device.Brand, string.Empty) != null)
                    {
                        if (_devices == null)
                        {
                            _devices = new List<Device>();
                        }
                        _devices.Add(device);
                        result = ServiceResult.Successful;
                    }
                    else
                    {
                        result = ServiceResult.ItemNotFound;
                    }
                }
            }
            else
            {
                if ((blaster != null) && (blaster.DataComm != null))
                {
                    // Serial keeps Failed, WiFi Direct downloads and sets up the code set, and any
                    // other type reports Successful without contacting the blaster.
                    switch (blaster.DataComm.CommType)
                    {
                        case DataCommType.Serial:
                            break;
                        case DataCommType.WifiDirect:
                            // The as cast gives null for a blaster that is not an OzmoBlaster, and
                            // WiFiDirectAddDevice then returns Failed.
                            result = WiFiDirectAddDevice(device, blaster as OzmoBlaster);
                            break;
                        default:
                            result = ServiceResult.Successful;
                            break;
                    }
                }
                else
                    result = ServiceResult.TargetDeviceNotConfigured;
            }
            return result;
        }

        /// <summary>
        /// gets all configured devices
        /// </summary>
        public List<Device> GetConfiguration(string target)
        {
            List<Device> devices = null;
            FENTETROBlaster blaster = BlasterManager.Singleton.GetBlaster(target);
            // A resolved blaster with a connection takes precedence; LOCALIR falls back to the
            // services only when no such blaster resolves and a local IR blaster exists.
            if ((blaster != null) && (blaster.DataComm != null))
            {
                switch (blaster.DataComm.CommType)
                {
                    case DataCommType.Serial:
                        devices = ServiceGetConfiguration();
                        break;
                    case DataCommType.TCP:
                        devices = TCPGetConfiguration(blaster);
                        break;
                    case DataCommType.WifiDirect:
                        // WiFi Direct reads need an OzmoBlaster; any other blaster type leaves
                        // devices null.
                        if (blaster is OzmoBlaster)
                            devices = UAPIGetConfiguration(blaster as OzmoBlaster);
                        break;
                }
            }
            else if ((target == "LOCALIR") && (BlasterManager.Singleton.HasLocalIRBlaster))
                devices = ServiceGetConfiguration();

            // The cache is overwritten even when the read failed, so a null result also clears
            // _devices.
            _devices = devices;
            return devices;
        }

        /// <summary>
        /// checks if the codeset has been added
        /// </summary>
        public bool HasCodeset(string codeset)
        {
            bool has = false;
            if (_devices != null)
            {
                foreach (Device device in _devices)
                {
                    // Matching is exact, case-sensitive string equality; null devices and empty
                    // code sets are skipped, and a null cache gives false.
                    if ((device != null) && (!string.IsNullOrEmpty(device.CodeSet)) && (device.CodeSet == codeset))
                    {
                        has = true;
                        break;
                    }
                }
            }
            return has;
        }

        /// <summary>
        /// remove the device
        /// </summary>
        public ServiceResult RemoveDevice(Device device, string target)
        {
            ServiceResult result = ServiceResult.Failed;
            FENTETROBlaster blaster = BlasterManager.Singleton.GetBlaster(target);

            // Same target rule as AddDevice: local targets are removed through the setup service.
            if ((string.IsNullOrEmpty(target)) || (target == "LOCALIR") || (BlasterManager.Singleton.CurrentBlasterName == target))
            {
                SetupService setupService = JavaServicesManager.Singleton.SetupService;
                if (setupService != null)
                {
                    int retCode = 1;
                    // The service ID comes from matching type name, brand and code set; when
                    // nothing matches, -1 is passed on.
                    retCode = setupService.RemoveDevice(JavaServicesManager.Singleton.Session, JavaServicesManager.Singleton.AuthenticationKey, FindQuicksetDeviceID(device));
                    // Any nonzero return code is logged and mapped to ItemNotFound.
                    if (retCode != 0)
                    {
                        Logger.DebugWriteLine("RemoveDevice error: " + retCode.ToString());
                        result = ServiceResult.ItemNotFound;
                    }
                    else
                        result = ServiceResult.Successful;

                    // The cached entry is dropped whether or not the service removal succeeded.
                    Remove(device);
                }
            }
            else
            {
                // Unlike AddDevice, a missing blaster, a Serial blaster or a non-Ozmo WiFi Direct
                // blaster all leave the result Failed.
                if ((blaster != null) && (blaster.DataComm != null))
                {
                    switch (blaster.DataComm.CommType)
                    {
                        case DataCommType.Serial:
                            break;
                        case DataCommType.WifiDirect:
                            if (blaster is OzmoBlaster)
                                result = WiFiDirectRemoveDevice(device, blaster as OzmoBlaster);
                            break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// sync the list of devices to target blaster
        /// </summary>
        public ServiceResult SyncConfiguration(List<Device> devices, string target)
        {
            ServiceResult result = ServiceResult.Failed;
            FENTETROBlaster blaster = BlasterManager.Singleton.GetBlaster(target);
            // The supplied list replaces the cache before any transfer, so the cache holds it even
            // if the sync then fails.
            _devices = devices;
            if ((blaster != null) && (blaster.DataComm != null))
            {
                // Only Serial and WiFi Direct blasters are synced; TCP and other types return
                // Failed.
                switch (blaster.DataComm.CommType)
                {
                    case DataCommType.Serial:
                        result = ServiceSyncConfiguration(devices);
                        break;
                    case DataCommType.WifiDirect:
                        if (blaster is OzmoBlaster)
                            result = WifiDirectSyncConfiguration(devices, blaster as OzmoBlaster);
                        break;
                }
            }
            return result;
        }
        #endregion

        #region private methods

        /// <summary>
        /// Maps the blaster's last status: NOVALIDCONNECTION becomes TargetDeviceNotConfigured, and
        /// every other status, or a null blaster, becomes OperationNotNeccessary.
        /// </summary>
        private ServiceResult CheckBlasterReturnStatus(FENTETROBlaster blaster)
        {
            ServiceResult s = ServiceResult.OperationNotNeccessary;
            if ((blaster != null) && (blaster.LastReturnStatusCode == FENTETROBlaster.BlasterReturnStatusCode.NOVALIDCONNECTION))
                s = ServiceResult.TargetDeviceNotConfigured;
            return s;
        }
        /// <summary>
        /// Converts to the setup-service shape, with the code set carried in Tag. The type name is
        /// taken from the code set's first letter, and is left unset when the code set is empty.
        /// </summary>
        public QuicksetDevice ConvertDevice(Device device)
		{
			QuicksetDevice qsDevice = null;
			if (device != null)
			{
				qsDevice = new QuicksetDevice();
				if (!string.IsNullOrEmpty(device.CodeSet))
					qsDevice.DeviceTypeName = DeviceTypeHelper.GetDeviceTypeName(device.CodeSet.Substring(0, 1));
				qsDevice.Brand = device.Brand;
				qsDevice.Tag = device.CodeSet;

				qsDevice.Name = device.Label;
            }
            return qsDevice;
		}

        /// <summary>
        /// Builds a Device from a service record. An empty Tag makes it fetch the code set from the
        /// Quickset service by Id. The first character becomes DeviceType, and a record without a
        /// name gets a category name looked up from that letter.
        /// </summary>
        public Device ConvertDevice(QuicksetDevice qsDevice)
        {
            Device device = null;
            if (qsDevice != null)
            {
                device = new Device();

                if (String.IsNullOrEmpty(qsDevice.Tag))
                {
                    QuicksetService qsService = JavaServicesManager.Singleton.QuicksetService;
                    // This branch requires the Quickset service to be available, since it is used
                    // directly.
                    device.CodeSet = qsService.GetDeviceCodeset(JavaServicesManager.Singleton.AuthenticationKey, qsDevice.Id);
                }
                else
                    device.CodeSet = qsDevice.Tag;

                device.Brand = qsDevice.Brand;
                // Name and Label are kept equal, both here and in the fallback below.
                device.Name = device.Label = qsDevice.Name;

                //device type is mandatory
                if (!string.IsNullOrEmpty(device.CodeSet))
                    device.DeviceType = device.CodeSet[0].ToString();

                if (string.IsNullOrEmpty(device.Label))
                {
                    device.Name = device.Label = GetDevieName(device.CodeSet);
                }

                // Model is always reset to empty; the service record's model is not carried over.
                device.Model = string.Empty;
            }
            return device;
        }

		/// <summary>
		/// Produces one entry per input device, in order; a null device yields a null entry, and a
		/// null list gives an empty list.
		/// </summary>
		public List<QuicksetDevice> ConvertDevices(List<Device> devices)
		{
			List<QuicksetDevice> qsDevices = new List<QuicksetDevice>();
			if (devices != null)
			{
				foreach (Device device in devices)
				{
					qsDevices.Add(ConvertDevice(device));
				}
			}
			return qsDevices;
		}

		/// <summary>
		/// Loads into the device the keymap that reflects the actual pressed keys on the remote. 
		/// NOTE: since translations may happen this is not considreed a remote GUI keymap
		/// an example would be a frendlies buttons on a rcu remote. The 4 color keys may be mapped to 4 buttons that
		/// do no match actual color. This is typically done when .nrc is shared between different remotes.
		/// </summary>
		void GetDeviceKeyMap(QuicksetDevice device, FENTETROBlaster blaster)
		{
            if ((device != null) && (blaster != null))
            {
                // The codeset string in Tag is converted to bytes to ask the blaster for its key
                // map; a null map leaves Functions unchanged.
                List<byte> map = blaster.GetKeyMap(DeviceTypeHelper.ConvertCodesetToBytes(device.Tag));
                if (map != null)
                {
                    device.Functions = new int[map.Count];
                    for (int i = 0; i < map.Count; i++)
                    {
                        // Byte values are already 0 to 255, so each key code is copied unchanged,
                        // for example 0xC8 gives 200.
                        device.Functions[i] = map[i] & 0xff;
                    }
                }
            }
		}
		#endregion

		/// <summary>
		/// Returns the DeviceName of the first category whose DeviceLetter contains the code set's
		/// first character, or null when nothing matches or codeset is empty.
		/// </summary>
		private string GetDevieName(string codeset)
		{
			if (string.IsNullOrEmpty(codeset))
				return null;
			return SetupManager.Singleton.GetDeviceCategories().Where
				(nd => nd.DeviceLetter.Contains(codeset[0])).Select
					(nd => nd.DeviceName).FirstOrDefault();
		}

        /// <summary>
        /// Removes only the first cached entry equal in DeviceType, Brand and CodeSet; Label is not
        /// compared, and a missing match is ignored.
        /// </summary>
        private void Remove(Device device)
        {
            if ((_devices != null) && (device != null))
            {
                Device d = _devices.Where
                    (dv => (dv.DeviceType == device.DeviceType) && (dv.Brand == device.Brand) && (dv.CodeSet == device.CodeSet)).FirstOrDefault();
                if (d != null)
                {
                    _devices.Remove(d);
                }
            }
        }

        /// <summary>
        /// Returns the service ID of the first service device matching type name, brand and code
        /// set, or -1 when a service or the device is null or nothing matches.
        /// </summary>
        private int FindQuicksetDeviceID(Device device)
        {
            int id = -1;
            QuicksetService qsService = JavaServicesManager.Singleton.QuicksetService;
            SetupService setupService = JavaServicesManager.Singleton.SetupService;
            if ((setupService != null) && (qsService != null) && (device != null))
            {
                QuicksetDevice[] qsDevices = setupService.GetDevices(JavaServicesManager.Singleton.AuthenticationKey);
                // CodeSet must be non-empty here, or Substring throws.
                string deviceTypeName = DeviceTypeHelper.GetDeviceTypeName(device.CodeSet.Substring(0, 1));
                if (qsDevices != null)
                {
                    foreach (QuicksetDevice qsDevice in qsDevices)
                    {
                        // Each record's Tag is overwritten with the code set fetched from the
                        // service, one call per device, so the match below compares service-side
                        // code sets.
                        qsDevice.Tag = qsService.GetDeviceCodeset(JavaServicesManager.Singleton.AuthenticationKey, qsDevice.Id);
                    }
                    QuicksetDevice found = qsDevices.Where
                        (dv => (dv.DeviceTypeName == deviceTypeName) && (dv.Brand == device.Brand) && (dv.Tag == device.CodeSet)).FirstOrDefault();
                    if (found != null)
                    {
                        id = found.Id;
                    }
                }
            }
            return id;
        }

        #region service device methods

        /// <summary>
        /// Returns null when either service is missing or GetDevices returns null; otherwise one
        /// converted Device per record, which may be an empty list.
        /// </summary>
        private List<Device> ServiceGetConfiguration()
        {
            List<Device> devices = null;
            SetupService setupService = JavaServicesManager.Singleton.SetupService;
            QuicksetService qsService = JavaServicesManager.Singleton.QuicksetService;

            if (setupService != null && qsService != null)
            {
                QuicksetDevice[] qsDevices = setupService.GetDevices(JavaServicesManager.Singleton.AuthenticationKey);
                if (qsDevices != null)
                {
                    devices = new List<Device>();
                    foreach (QuicksetDevice qsDevice in qsDevices)
                    {
                        Device device = ConvertDevice(qsDevice);

                        Logger.DebugWriteLine("importing Local Device: " + device.Label);
                        devices.Add(device);
                    }
                }
            }
            return devices;
        }

        /// <summary>
        /// Adds to the service only those devices whose converted record does not Compare equal to
        /// one already there; nothing is removed. The result is Successful whenever both services
        /// exist, even if individual adds return null.
        /// </summary>
        private ServiceResult ServiceSyncConfiguration(List<Device> devices)
        {
            ServiceResult result = ServiceResult.Failed;
            SetupService setupService = JavaServicesManager.Singleton.SetupService;
            QuicksetService qsService = JavaServicesManager.Singleton.QuicksetService;

            if (setupService != null & qsService != null)
            {
                // The existing records are read before adding, so devices added in this loop are
                // not compared against each other and duplicates in the input are all added.
                QuicksetDevice[] qsDevices = setupService.GetDevices(JavaServicesManager.Singleton.AuthenticationKey);
                setupService.GetSession();
                if (devices != null)
                {
                    List<QuicksetDevice> listQSDevice = ConvertDevices(devices);

                    Logger.DebugWriteLine("Syncing devices to local IR Blaster...");

                    foreach (QuicksetDevice qsDevice in listQSDevice)
                    {
                        bool bNeedToAdd = true;
                        if (qsDevices != null)
                        {
                            foreach (QuicksetDevice qsDevice2 in qsDevices)
                            {
                                if (qsDevice2.Compare(qsDevice))
                                {
                                    bNeedToAdd = false;
                                    break;
                                }
                            }
                        }
                        if (bNeedToAdd)
                        {
                            // The device is added without a model, unlike AddDevice, which uses
                            // AddDeviceWithModel with an empty model.
                            if (qsService.AddDevice(JavaServicesManager.Singleton.AuthenticationKey, qsDevice.DeviceTypeName, qsDevice.Name, qsDevice.Tag, qsDevice.Brand) != null)
                            {
                                Logger.DebugWriteLine("Adding device: " + qsDevice.Name);
                            }
                        }
                    }
                }
                result = ServiceResult.Successful;
            }

            return result;
        }
        #endregion

        #region TCP blaster methods
        /// <summary>
        /// Builds bare devices from the blaster's upgrade code list: each short becomes a code set
        /// string whose first character is the DeviceType, while brand and label stay unset.
        /// </summary>
        private List<Device> TCPGetConfiguration(FENTETROBlaster blaster)
        {
            List<Device> devices = null;
            if (blaster != null)
            {
                List<short> codeSets = blaster.ListAllUpgradeCodes();
                if (codeSets != null)
                {
                    devices = new List<Device>();
                    foreach (short codeSet in codeSets)
                    {
                        Device device = new Device();

                        device.CodeSet = DeviceTypeHelper.ConvertCodesetToString(codeSet);
                        device.DeviceType = device.CodeSet.Substring(0, 1);
                        devices.Add(device);
                    }
                }
            }
            return devices;
        }
        #endregion

        #region wifi direct blaster methods
        private List<Device> UAPIGetConfiguration(OzmoBlaster blaster)
        {
            List<Device> devices = null;
            if (blaster != null)
            {
                // Reads the records at most twice and stops after the first read that yields a
                // device. If both reads return null, the result is null; if the first gives an
                // empty list and the second null, the empty list is returned.
                for (int i = 0; i < 2; i++)
                {
                    // Each read also refreshes _currentRemoteModeRecords through the out argument.
                    List<QuicksetDevice> qsDevices = blaster.GetModeSetupRecords(out _currentRemoteModeRecords);
                    if (qsDevices != null)
                    {
                        devices = new List<Device>();
                        foreach (QuicksetDevice qsDevice in qsDevices)
                        {
                            Device device = ConvertDevice(qsDevice);
                            devices.Add(device);
                        }
                    }
                    if (devices != null && devices.Count > 0)
                        break;
                }
            }
            return devices;
        }

        private ServiceResult WiFiDirectAddDevice(Device device, OzmoBlaster blaster)
        {
            ServiceResult result = ServiceResult.Failed;
            // A null blaster or an empty code set returns Failed; the device itself must not be
            // null.
            if ((blaster != null) && (!string.IsNullOrEmpty(device.CodeSet)))
            {
                // The binary is downloaded only when BlasterManager does not already report this
                // code set; otherwise the download step counts as done.
                if (!BlasterManager.Singleton.HasCodeset(device.CodeSet))
                {
                    byte[] codesetBinary = null;
                    BlasterBinary blasterBinary = SetupManager.Singleton.GetCodesetData(device.CodeSet);
                    if (blasterBinary != null)
                    {
                        codesetBinary = blasterBinary.Binary;
                    }
                    if (codesetBinary == null)
                    {
                        result = ServiceResult.ItemNotFound;
                    }
                    else
                    {
                        // A failed download leaves OperationNotNeccessary, which the status check
                        // below then replaces.
                        result = ServiceResult.OperationNotNeccessary;
                        if (blaster.DownLoadDeviceToFDRA(DeviceTypeHelper.ConvertCodesetToBytes(device.CodeSet), codesetBinary))
                        {
                            result = ServiceResult.Successful;
                        }
                    }
                }
                else
                {
                    result = ServiceResult.Successful;
                }

                if (result == ServiceResult.Successful)
                {
                    byte devType = DeviceTypeHelper.GetBlasterDeviceTypeByLetter(device.CodeSet[0]);
                    // The low 12 bits of the numeric code set form the device ID, for example
                    // 0x1234 gives 0x234.
                    ushort devId = (ushort)(DeviceTypeHelper.ConvertCodesetToShort(device.CodeSet) & 0xfff);
                    byte devTypeEx = DeviceTypeHelper.GetPolynesiaBlasterDeviceTypeByLetter(device.CodeSet[0]);
                    // On success the device is cached and the record cache re-read, so a later
                    // removal finds the new record.
                    if (blaster.ModeSetup(devType, devTypeEx, devId, 0, 0, 0))
                    {
                        if (_devices == null)
                        {
                            _devices = new List<Device>();
                        }
                        _devices.Add(device);
                        blaster.GetModeSetupRecords(out _currentRemoteModeRecords);
                        result = ServiceResult.Successful;
                    }
                    else
                    {
                        result = CheckBlasterReturnStatus(blaster);
                    }
                }
                // Any result other than Successful, including ItemNotFound for a missing binary,
                // is replaced by the blaster status mapping, so callers see only
                // TargetDeviceNotConfigured or OperationNotNeccessary.
                if (result != ServiceResult.Successful)
                {
                    result = CheckBlasterReturnStatus(blaster);
                }
            }
            return result;
        }

        private ServiceResult WiFiDirectRemoveDevice(Device device, OzmoBlaster blaster)
        {
            ServiceResult result = ServiceResult.Failed;

            if ((device != null) && (blaster != null))
            {
                // Reads the blaster's records when none are cached; the returned device list is
                // ignored and only the refreshed cache is used.
                if (_currentRemoteModeRecords == null)
                    UAPIGetConfiguration(blaster);

                if (_currentRemoteModeRecords != null)
                {
                    foreach (REC_MODE_SETUP rec in _currentRemoteModeRecords)
                    {
                        // Each record's device type and ID are turned back into a code set string
                        // so it can be compared with the device's code set.
                        string codeset = DeviceTypeHelper.GetCodeset(rec.DeviceCode.DeviceType, rec.DeviceCode.ID);
                        if (codeset == device.CodeSet)
                        {
                            // A failed delete that reports INVALID_DEVICE_CODE is still accepted,
                            // so a code set that was never downloaded still lets its mode record
                            // be removed.
                            if (blaster.DeleteDownloadCode(DeviceTypeHelper.ConvertCodesetToBytes(codeset)) || (blaster.LastReturnStatusCode == FENTETROBlaster.BlasterReturnStatusCode.INVALID_DEVICE_CODE))
                            {
                                // The cached device is dropped before the mode record is removed,
                                // so it is gone from _devices even if that removal fails.
                                Remove(device);

                                if (blaster.RemoveModeRecord(DeviceTypeHelper.GetBlasterDeviceTypeByLetter(codeset[0])))
                                {
                                    result = ServiceResult.Successful;
                                    break;
                                }
                                else
                                    result = CheckBlasterReturnStatus(blaster);
                            }
                            else
                                result = CheckBlasterReturnStatus(blaster);
                            // Only the first matching record is handled; when no record matches,
                            // the result stays Failed.
                            break;
                        }
                    }
                }
                else
                {
                    result = ServiceResult.TargetDeviceNotConfigured;
                }
            }

            return result;
        }

        /// <summary>
        /// Replaces the blaster's contents by clearing all upgrade codes and mode records, then
        /// downloading and setting up each device, stopping at the first failure. If clearing the
        /// upgrade codes fails, nothing else is done and Failed is returned.
        /// </summary>
        private ServiceResult WifiDirectSyncConfiguration(List<Device> devices, OzmoBlaster blaster)
        {
            ServiceResult result = ServiceResult.Failed;

            QuicksetService qsService = JavaServicesManager.Singleton.QuicksetService;
            if (qsService != null && devices != null && blaster != null)
            {
                if (blaster.RemoveAllUpgradeCodes())
                {
                    byte[] codesetBinary = null;

                    Logger.DebugWriteLine("Removing all mode records");
                    // The result of clearing mode records is not checked; the sync goes on either
                    // way.
                    blaster.RemoveAllModeRecords();

                    List<QuicksetDevice> listQSDevice = ConvertDevices(devices);

                    result = ServiceResult.Successful;

                    foreach (QuicksetDevice qsDevice in listQSDevice)
                    {
                        // Devices without a code set are skipped and do not affect the result.
                        if (!string.IsNullOrEmpty(qsDevice.Tag))
                        {
                            //retrieve file from quickset service
                            codesetBinary = qsService.GetCodesetBinary(SetupManager.Singleton.GetAuthKey(), qsDevice.Tag);
                            if (codesetBinary == null)
                            {
                                Logger.DebugWriteLine("Codeset data not found in QS: " + qsDevice.Tag);
                                result = ServiceResult.ItemNotFound;
                                // Stopping here leaves the earlier devices set up and the later
                                // ones absent from the cleared blaster.
                                break;
                            }

                            if (blaster.DownLoadDeviceToFDRA(DeviceTypeHelper.ConvertCodesetToBytes(qsDevice.Tag), codesetBinary))
                            {
                                byte devType = DeviceTypeHelper.GetBlasterDeviceTypeByLetter(qsDevice.Tag[0]);
                                byte devTypeEx = DeviceTypeHelper.GetPolynesiaBlasterDeviceTypeByLetter(qsDevice.Tag[0]);
                                // The same 12-bit device ID rule as in WiFiDirectAddDevice, with
                                // both device type bytes taken from the code set's first letter.
                                ushort devId = (ushort)(DeviceTypeHelper.ConvertCodesetToShort(qsDevice.Tag) & 0xfff);
                                if (!blaster.ModeSetup(devType, devTypeEx, devId, 0, 0, 0))
                                {
                                    Logger.DebugWriteLine("mode setup failed: " + qsDevice.Tag);
                                    result = CheckBlasterReturnStatus(blaster);
                                    break;
                                }
                            }
                            else
                            {
                                Logger.DebugWriteLine("download codeset data failed: " + qsDevice.Tag);
                                result = CheckBlasterReturnStatus(blaster);
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }
        #endregion

    }

}
