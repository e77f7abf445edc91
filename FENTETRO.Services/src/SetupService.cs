using System;
using System.Collections.Generic;
using Android.OS;
using IBinder = Android.OS.IBinder;
using Parcel = Android.OS.Parcel;
using FENTETRO.Services.Blaster;

namespace FENTETRO.Services
{
    /// <summary>
    /// Hand-written client proxy for the companion setup binder: blaster selection and discovery,
    /// sessions, the device list and the Portal top keys. As in BlasterService, every call writes
    /// Descriptor first, then the arguments in the order the service reads them, and reads the
    /// reply (exception header, then result) in the order the service writes it.
    /// </summary>
    public class SetupService
    {
        /// <summary>
        /// Interface token both sides check on every transaction.
        /// </summary>
        public const string Descriptor = "com.fentetro.control.ISetup";

        /// <summary>
        /// Transaction codes in the order of the remote interface; renumbering one calls another
        /// remote method.
        /// </summary>
        private const int TRANSACTION_getBlasterVersion = 1;
        private const int TRANSACTION_getLastResultcode = 2;
        private const int TRANSACTION_selectBlaster = 3;
        private const int TRANSACTION_startBlasterDiscovery = 4;
        private const int TRANSACTION_startPortalDiscovery = 5;
        private const int TRANSACTION_getBlasterInfo = 6;
        private const int TRANSACTION_getDevices = 7;
        private const int TRANSACTION_removeDevice = 8;
        private const int TRANSACTION_getSession = 9;
        private const int TRANSACTION_getTopKeyDevices = 10;
        private const int TRANSACTION_setupTopKeyDevices = 11;

        /// <summary>
        /// Result codes the callers test: 0 = done, 6 = the session has expired (they renew it
        /// once and call again).
        /// </summary>
        public const int ResultOk = 0;
        public const int ResultSessionExpired = 6;

        private IBinder _setupService;

        public SetupService(IBinder service)
        {
            _setupService = service;
        }

        /// <summary>
        /// Firmware version of the selected blaster: "25..." QuickSet, "36..." QuickSet mini,
        /// "UNKNOWN" or empty when no blaster answers.
        /// </summary>
        public string GetBlasterVersion()
        {
            Parcel __data = Parcel.Obtain();
            Parcel __reply = Parcel.Obtain();
            string __result;
            try
            {
                __data.WriteInterfaceToken(Descriptor);
                _setupService.Transact(TRANSACTION_getBlasterVersion, __data, __reply, 0);
                __reply.ReadException();
                __result = __reply.ReadString();
            }
            finally
            {
                __reply.Recycle();
                __data.Recycle();
            }
            return __result;
        }

        /// <summary>
        /// Status of the last blaster operation, in FENTETROBlaster.BlasterReturnStatusCode
        /// numbering.
        /// </summary>
        public int GetLastResultcode()
        {
            Parcel __data = Parcel.Obtain();
            Parcel __reply = Parcel.Obtain();
            int __result;
            try
            {
                __data.WriteInterfaceToken(Descriptor);
                _setupService.Transact(TRANSACTION_getLastResultcode, __data, __reply, 0);
                __reply.ReadException();
                __result = __reply.ReadInt();
            }
            finally
            {
                __reply.Recycle();
                __data.Recycle();
            }
            return __result;
        }

        /// <summary>
        /// Makes the named blaster ("LOCALIR", a bridge MAC or a Portal address) the one every
        /// blaster call goes to. 0 = selected, 6 = session expired.
        /// </summary>
        public int SelectBlaster(int session, string authKey, string name)
        {
            Parcel __data = Parcel.Obtain();
            Parcel __reply = Parcel.Obtain();
            int __result;
            try
            {
                __data.WriteInterfaceToken(Descriptor);
                __data.WriteInt(session);
                __data.WriteString(authKey);
                __data.WriteString(name);
                _setupService.Transact(TRANSACTION_selectBlaster, __data, __reply, 0);
                __reply.ReadException();
                __result = __reply.ReadInt();
            }
            finally
            {
                __reply.Recycle();
                __data.Recycle();
            }
            return __result;
        }

        /// <summary>
        /// Starts the IR bridge search. The result comes later through the callback binder; the
        /// found bridges are then read with GetBlasterInfo.
        /// </summary>
        public int StartBlasterDiscovery(int session, string authKey, BlasterDiscoveryCallback callback)
        {
            return StartDiscovery(TRANSACTION_startBlasterDiscovery, session, authKey, (callback != null) ? callback.AsBinder() : null);
        }

        /// <summary>
        /// Starts the Portal search; the callback receives the Portal addresses.
        /// </summary>
        public int StartPortalDiscovery(int session, string authKey, PortalDiscoveryCallback callback)
        {
            return StartDiscovery(TRANSACTION_startPortalDiscovery, session, authKey, (callback != null) ? callback.AsBinder() : null);
        }

        private int StartDiscovery(int code, int session, string authKey, IBinder callback)
        {
            Parcel __data = Parcel.Obtain();
            Parcel __reply = Parcel.Obtain();
            int __result;
            try
            {
                __data.WriteInterfaceToken(Descriptor);
                __data.WriteInt(session);
                __data.WriteString(authKey);
                // The callback travels as a strong binder; the service calls back into it.
                __data.WriteStrongBinder(callback);
                _setupService.Transact(code, __data, __reply, 0);
                __reply.ReadException();
                __result = __reply.ReadInt();
            }
            finally
            {
                __reply.Recycle();
                __data.Recycle();
            }
            return __result;
        }

        /// <summary>
        /// The bridges found by the last discovery, one discovery packet text each (request line,
        /// then Header:Value lines), as NCPacket parses them. Null when there is none.
        /// </summary>
        public string[] GetBlasterInfo(int session, string authKey)
        {
            Parcel __data = Parcel.Obtain();
            Parcel __reply = Parcel.Obtain();
            string[] __result;
            try
            {
                __data.WriteInterfaceToken(Descriptor);
                __data.WriteInt(session);
                __data.WriteString(authKey);
                _setupService.Transact(TRANSACTION_getBlasterInfo, __data, __reply, 0);
                __reply.ReadException();
                __result = __reply.CreateStringArray();
            }
            finally
            {
                __reply.Recycle();
                __data.Recycle();
            }
            return __result;
        }

        /// <summary>
        /// The devices set up in the service. Reply: count (-1 = null), then per device a presence
        /// int (0 = null entry) followed by the device.
        /// </summary>
        public QuicksetDevice[] GetDevices(string authKey)
        {
            Parcel __data = Parcel.Obtain();
            Parcel __reply = Parcel.Obtain();
            QuicksetDevice[] __result;
            try
            {
                __data.WriteInterfaceToken(Descriptor);
                __data.WriteString(authKey);
                _setupService.Transact(TRANSACTION_getDevices, __data, __reply, 0);
                __reply.ReadException();
                __result = ReadDevices(__reply);
            }
            finally
            {
                __reply.Recycle();
                __data.Recycle();
            }
            return __result;
        }

        /// <summary>
        /// Removes the device with the service's id. 0 = removed.
        /// </summary>
        public int RemoveDevice(int session, string authKey, int id)
        {
            Parcel __data = Parcel.Obtain();
            Parcel __reply = Parcel.Obtain();
            int __result;
            try
            {
                __data.WriteInterfaceToken(Descriptor);
                __data.WriteInt(session);
                __data.WriteString(authKey);
                __data.WriteInt(id);
                _setupService.Transact(TRANSACTION_removeDevice, __data, __reply, 0);
                __reply.ReadException();
                __result = __reply.ReadInt();
            }
            finally
            {
                __reply.Recycle();
                __data.Recycle();
            }
            return __result;
        }

        /// <summary>
        /// Opens a new session; the session calls above pass it. A later GetSession makes the
        /// older session stale.
        /// </summary>
        public int GetSession()
        {
            Parcel __data = Parcel.Obtain();
            Parcel __reply = Parcel.Obtain();
            int __result;
            try
            {
                __data.WriteInterfaceToken(Descriptor);
                _setupService.Transact(TRANSACTION_getSession, __data, __reply, 0);
                __reply.ReadException();
                __result = __reply.ReadInt();
            }
            finally
            {
                __reply.Recycle();
                __data.Recycle();
            }
            return __result;
        }

        /// <summary>
        /// The Portal's top-key devices: entries 0, 1 and 2 are the volume, transport and channel
        /// devices (null entries where none is set), the power toggles follow. Null on failure.
        /// </summary>
        public QuicksetDevice[] GetTopKeyDevices(int session, string authKey)
        {
            Parcel __data = Parcel.Obtain();
            Parcel __reply = Parcel.Obtain();
            QuicksetDevice[] __result;
            try
            {
                __data.WriteInterfaceToken(Descriptor);
                __data.WriteInt(session);
                __data.WriteString(authKey);
                _setupService.Transact(TRANSACTION_getTopKeyDevices, __data, __reply, 0);
                __reply.ReadException();
                __result = ReadDevices(__reply);
            }
            finally
            {
                __reply.Recycle();
                __data.Recycle();
            }
            return __result;
        }

        /// <summary>
        /// Sets the Portal's top keys. The three devices go out in the order volume, channel,
        /// transport (as BlasterService.SetupPortalKeys), each as a presence int and the device;
        /// the toggles as count and devices. GetTopKeyDevices gives them back by slot. 0 = done.
        /// </summary>
        public int SetupTopKeyDevices(int session, string authKey, QuicksetDevice volume, QuicksetDevice channel, QuicksetDevice transport, List<QuicksetDevice> toggles)
        {
            Parcel __data = Parcel.Obtain();
            Parcel __reply = Parcel.Obtain();
            int __result;
            try
            {
                __data.WriteInterfaceToken(Descriptor);
                __data.WriteInt(session);
                __data.WriteString(authKey);
                WriteDevice(__data, volume);
                WriteDevice(__data, channel);
                WriteDevice(__data, transport);
                WriteDevices(__data, toggles == null ? null : toggles.ToArray());
                _setupService.Transact(TRANSACTION_setupTopKeyDevices, __data, __reply, 0);
                __reply.ReadException();
                __result = __reply.ReadInt();
            }
            finally
            {
                __reply.Recycle();
                __data.Recycle();
            }
            return __result;
        }

        private static void WriteDevice(Parcel data, QuicksetDevice device)
        {
            if (device != null)
            {
                data.WriteInt(1);
                device.WriteToParcel(data);
            }
            else
            {
                data.WriteInt(0);
            }
        }

        private static void WriteDevices(Parcel data, QuicksetDevice[] devices)
        {
            if (devices == null)
            {
                data.WriteInt(-1);
                return;
            }
            data.WriteInt(devices.Length);
            foreach (QuicksetDevice device in devices)
            {
                WriteDevice(data, device);
            }
        }

        private static QuicksetDevice[] ReadDevices(Parcel reply)
        {
            int count = reply.ReadInt();
            if (count < 0)
            {
                return null;
            }
            QuicksetDevice[] devices = new QuicksetDevice[count];
            for (int i = 0; i < count; i++)
            {
                devices[i] = (reply.ReadInt() != 0) ? new QuicksetDevice(reply) : null;
            }
            return devices;
        }
    }
}
