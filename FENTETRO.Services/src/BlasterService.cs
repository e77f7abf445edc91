/*
 * Client-side Binder proxy for a remote IR blaster interface, plus a local Binder stub that
 * receives battery status pushes from that remote side. Each BlasterService method follows one
 * sequence: obtain a request and a reply parcel, write the descriptor token and then the arguments
 * in a fixed order, call Transact synchronously with its code, call ReadException so remote errors
 * surface here, read the typed reply, and recycle both parcels in finally. A BatteryStatusCallback
 * is handed to the remote side through RegisterBatteryStatusCallback, and incoming update
 * transactions then raise its ServiceIsReady event. Most methods let exceptions propagate, but
 * ExtractPowerDevices and the two Setup methods catch them, log them and return a default.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using IBinder = Android.OS.IBinder;
using Parcel = Android.OS.Parcel;
using ParcelFormatException = Android.OS.ParcelFormatException;
using Android.Runtime;
using ServiceStack;
using System.Runtime.CompilerServices;

namespace FENTETRO.Services
{
    public class BlasterService
    {
        /// <summary>
        /// Written as the interface token at the start of every request, so the remote side can
        /// check the caller targets this interface; it must match the remote descriptor exactly, or
        /// that check fails.
        /// </summary>
        public const string Descriptor = "com.fentetro.control.IBlaster";
		/// <summary>
		/// Transaction codes select the remote method to run; each must equal the code the remote
		/// side assigns, since changing one would route the call to a different remote method with
		/// a mismatched argument layout.
		/// </summary>
		private const int TRANSACTION_download = 5;
		private const int TRANSACTION_downloadCodeset = 6;
		private const int TRANSACTION_getError = 10;
        private const int TRANSACTION_getKeyMap = 4;
        private const int TRANSACTION_hasCodeset = 8;
		private const int TRANSACTION_hasLocalIRBLaster = 12;
		private const int TRANSACTION_isLocked = 9;
		private const int TRANSACTION_listAllUpgradeCodes = 13;
		private const int TRANSACTION_removeCodeset = 7;
		private const int TRANSACTION_removeUnusedCodes = 11;
		private const int TRANSACTION_sendIR = 1;
		private const int TRANSACTION_sendIRMacro = 2;
		private const int TRANSACTION_stopIR = 3;
        private const int TRANSACTION_masterReset = 14;
        private const int TRANSACTION_clearLockStatus= 15;
        private const int TRANSACTION_getLastBlasterReturnStatusCode = 16;
        private const int TRANSACTION_setIRKeepAlive = 17;
        private const int TRANSACTION_getPowerMacros = 18;
        private const int TRANSACTION_extractModeLockedDevices = 19;
        private const int TRANSACTION_setupModeAndPowerKeys = 20;
        private const int TRANSACTION_getReleaseVersion = 21;
        private const int TRANSACTION_OTAUpdate = 22;
        private const int TRANSACTION_getBatteryStatus = 23;
        private const int TRANSACTION_registerBatteryStatusCallback = 24;
        private const int TRANSACTION_unregisterBatteryStatusCallback = 25;
        private const int TRANSACTION_extractPowerDevices = 26;
        private const int TRANSACTION_setupPortalKeys = 27;
        private const int TRANSACTION_getModeLockedDevices = 28;

		/// <summary>
		/// Remote binder supplied at construction; every method transacts on it, and only
		/// SetupModeAndPowerKeys and SetupPortalKeys check it for null before use.
		/// </summary>
		private IBinder _blasterService;

        public BlasterService(IBinder service)
        {
	    	_blasterService = service;
        }
        /// <summary>
        /// Sends the codeset name, then its raw bytes, and returns the remote int status unchanged;
        /// the remote side reads the arguments in this same order.
        /// </summary>
        public int Download(System.String codeset, byte[] codesetData)
        {
			Parcel __data = Parcel.Obtain();
			Parcel __reply = Parcel.Obtain();
			int __result;
			try {
				__data.WriteInterfaceToken (Descriptor);
				__data.WriteString (codeset);
				__data.WriteByteArray (codesetData);
				// Flags of 0 make the call synchronous, so the reply parcel is filled before
				// Transact returns.
				_blasterService.Transact (TRANSACTION_download, __data, __reply, 0);
				// Rethrows any exception the remote side wrote into the reply; it must come before
				// reading the result, because the exception header sits ahead of the payload.
				__reply.ReadException ();
				__result = __reply.ReadInt ();
			} finally {
				// Parcels come from a shared pool, so both are recycled even when Transact or
				// ReadException throws; using either one after this point is not allowed.
				__reply.Recycle ();
				__data.Recycle ();
			}
			return __result;
        }
		public int DownloadCodeset(string authKey, System.String codeset)
        {
			Parcel __data = Parcel.Obtain();
			Parcel __reply = Parcel.Obtain();
			int __result;
			try {
				__data.WriteInterfaceToken (Descriptor);
				__data.WriteString (authKey);
				__data.WriteString (codeset);
				_blasterService.Transact (TRANSACTION_downloadCodeset, __data, __reply, 0);
				__reply.ReadException ();
				__result = __reply.ReadInt ();
			} finally {
				__reply.Recycle ();
				__data.Recycle ();
			}
			return __result;
        }
		/// <summary>
		/// Sends the int unchanged and returns the string the remote side writes in reply.
		/// </summary>
		public string GetError(int i)
        {
			Parcel __data = Parcel.Obtain();
			Parcel __reply = Parcel.Obtain();
			string __result;
			try {
				__data.WriteInterfaceToken (Descriptor);
				__data.WriteInt (i);
				_blasterService.Transact (TRANSACTION_getError, __data, __reply, 0);
				__reply.ReadException ();
				__result = __reply.ReadString ();
			} finally {
				__reply.Recycle ();
				__data.Recycle ();
			}
			return __result;
        }
        /// <summary>
        /// CreateIntArray reads a length-prefixed array, and returns null when the remote side
        /// wrote a null array, so callers must handle a null result.
        /// </summary>
        public int[] GetKeyMap(System.String codeset)
        {
			Parcel __data = Parcel.Obtain();
			Parcel __reply = Parcel.Obtain();
			int[] __result;
			try {
				__data.WriteInterfaceToken (Descriptor);
				__data.WriteString (codeset);
				_blasterService.Transact (TRANSACTION_getKeyMap, __data, __reply, 0);
				__reply.ReadException ();
				__result = __reply.CreateIntArray ();
			} finally {
				__reply.Recycle ();
				__data.Recycle ();
			}
			return __result;
        }
		public int HasCodeset(string codeset)
        {
			Parcel __data = Parcel.Obtain();
			Parcel __reply = Parcel.Obtain();
			int __result;
			try {
				__data.WriteInterfaceToken (Descriptor);
				__data.WriteString (codeset);
				_blasterService.Transact (TRANSACTION_hasCodeset, __data, __reply, 0);
				__reply.ReadException ();
				__result = __reply.ReadInt ();
			} finally {
				__reply.Recycle ();
				__data.Recycle ();
			}
			return __result;
        }
		/// <summary>
		/// Any nonzero reply int counts as true; for example, a reply of 2 yields true and only 0
		/// yields false.
		/// </summary>
		public bool HasLocalIRBLaster()
        {
			Parcel __data = Parcel.Obtain();
			Parcel __reply = Parcel.Obtain();
			bool __result;
			try {
				__data.WriteInterfaceToken (Descriptor);
				_blasterService.Transact (TRANSACTION_hasLocalIRBLaster, __data, __reply, 0);
				__reply.ReadException ();
				__result = 0 != __reply.ReadInt ();
			} finally {
				__reply.Recycle ();
				__data.Recycle ();
			}
			return __result;
        }
		public bool IsLocked()
        {
			Parcel __data = Parcel.Obtain();
			Parcel __reply = Parcel.Obtain();
			bool __result;
			try {
				__data.WriteInterfaceToken (Descriptor);
				_blasterService.Transact (TRANSACTION_isLocked, __data, __reply, 0);
				__reply.ReadException ();
				__result = 0 != __reply.ReadInt ();
			} finally {
				__reply.Recycle ();
				__data.Recycle ();
			}
			return __result;
        }
		public int[] ListAllUpgradeCodes()
        {
			Parcel __data = Parcel.Obtain();
			Parcel __reply = Parcel.Obtain();
			int[] __result;
			try {
				__data.WriteInterfaceToken (Descriptor);
				_blasterService.Transact (TRANSACTION_listAllUpgradeCodes, __data, __reply, 0);
				__reply.ReadException ();
				__result = __reply.CreateIntArray ();
			} finally {
				__reply.Recycle ();
				__data.Recycle ();
			}
			return __result;
        }
		public int RemoveCodeset(string codeset)
        {
			Parcel __data = Parcel.Obtain();
			Parcel __reply = Parcel.Obtain();
			int __result;
			try {
				__data.WriteInterfaceToken (Descriptor);
				__data.WriteString (codeset);
				_blasterService.Transact (TRANSACTION_removeCodeset, __data, __reply, 0);
				__reply.ReadException ();
				__result = __reply.ReadInt ();
			} finally {
				__reply.Recycle ();
				__data.Recycle ();
			}
			return __result;
        }
		/// <summary>
		/// The whole list is written as one length-prefixed string list; a null list is written as
		/// a null marker rather than as an empty list.
		/// </summary>
		public int RemoveUnusedCodes(List<string> codesets)
        {
			Parcel __data = Parcel.Obtain();
			Parcel __reply = Parcel.Obtain();
			int __result;
			try {
				__data.WriteInterfaceToken (Descriptor);
				__data.WriteStringList (codesets);
				_blasterService.Transact (TRANSACTION_removeUnusedCodes, __data, __reply, 0);
				__reply.ReadException ();
				__result = __reply.ReadInt ();
			} finally {
				__reply.Recycle ();
				__data.Recycle ();
			}
			return __result;
        }
        /// <summary>
        /// Arguments go out as codeset, keyId, then duration; the int the remote side returns is
        /// passed back without interpretation.
        /// </summary>
        public int SendIR(System.String codeset, int keyId, int duration)
        {
			Parcel __data = Parcel.Obtain();
			Parcel __reply = Parcel.Obtain();
			int __result = 1;
			try {
				__data.WriteInterfaceToken (Descriptor);
				__data.WriteString (codeset);
				__data.WriteInt (keyId);
				__data.WriteInt (duration);
				_blasterService.Transact (TRANSACTION_sendIR, __data, __reply, 0);
				__reply.ReadException ();
				__result = __reply.ReadInt ();
			} finally {
				__reply.Recycle ();
				__data.Recycle ();
			}
			return __result;
        }
        /// <summary>
        /// Same layout as SendIR but without a duration, and it uses its own transaction code.
        /// </summary>
        public int SendIRMacro(System.String codeset, int keyId)
        {
			Parcel __data = Parcel.Obtain();
			Parcel __reply = Parcel.Obtain();
			int __result;
			try {
				__data.WriteInterfaceToken (Descriptor);
				__data.WriteString (codeset);
				__data.WriteInt (keyId);
				_blasterService.Transact (TRANSACTION_sendIRMacro, __data, __reply, 0);
				__reply.ReadException ();
				__result = __reply.ReadInt ();
			} finally {
				__reply.Recycle ();
				__data.Recycle ();
			}
			return __result;
        }
        public int StopIR()
        {
			Parcel __data = Parcel.Obtain();
			Parcel __reply = Parcel.Obtain();
			int __result;
			try {
				__data.WriteInterfaceToken (Descriptor);
				_blasterService.Transact (TRANSACTION_stopIR, __data, __reply, 0);
				__reply.ReadException ();
				__result = __reply.ReadInt ();
			} finally {
				__reply.Recycle ();
				__data.Recycle ();
			}
			return __result;
        }

        /// <summary>
        /// The level is forwarded as-is, with no range check on this side.
        /// </summary>
        public int MasterReset(int level)
        {
            Parcel __data = Parcel.Obtain();
            Parcel __reply = Parcel.Obtain();
            int __result;
            try
            {
                __data.WriteInterfaceToken(Descriptor);
                __data.WriteInt(level);
                _blasterService.Transact(TRANSACTION_masterReset, __data, __reply, 0);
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

        public int ClearLockStatus()
        {
            Parcel __data = Parcel.Obtain();
            Parcel __reply = Parcel.Obtain();
            int __result;
            try
            {
                __data.WriteInterfaceToken(Descriptor);
                _blasterService.Transact(TRANSACTION_clearLockStatus, __data, __reply, 0);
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

        public int GetLastBlasterReturnStatusCode()
        {
            Parcel __data = Parcel.Obtain();
            Parcel __reply = Parcel.Obtain();
            int __result;
            try
            {
                __data.WriteInterfaceToken(Descriptor);
                _blasterService.Transact(TRANSACTION_getLastBlasterReturnStatusCode, __data, __reply, 0);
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
        /// The bool goes out as a single sbyte, 1 for true and 0 for false, while the reply is read
        /// as an int where any nonzero value is true.
        /// </summary>
        public bool SetIRKeepAlive(bool irKeepAlive)
        {
            Parcel __data = Parcel.Obtain();
            Parcel __reply = Parcel.Obtain();
            bool __result;
            var temp = irKeepAlive == true ? (sbyte)1 : (sbyte)0;
            try
            {
                __data.WriteInterfaceToken(Descriptor);
                __data.WriteByte(temp);
                _blasterService.Transact(TRANSACTION_setIRKeepAlive, __data, __reply, 0);
                __reply.ReadException();
                __result = 0 != __reply.ReadInt();
            }
            finally
            {
                __reply.Recycle();
                __data.Recycle();
            }

            return __result;
        }

        /// <summary>
        /// Reply layout read in order: a success int, then a size and byte block for the key macro,
        /// then a size and byte block for the user record. Both out objects are always constructed
        /// once the reads succeed, so a size of 0 or less leaves a default-constructed object
        /// rather than null.
        /// </summary>
        public bool GetKeyMacro(out FENTETRO.Services.Protocol.RemoteAPI.KeyMacro powerKey, out FENTETRO.Services.Protocol.RemoteAPI.USER_RECORD powerUserRecord)
        {
            Parcel __data = Parcel.Obtain();
            Parcel __reply = Parcel.Obtain();
            bool __result;
            try
            {
                __data.WriteInterfaceToken(Descriptor);
                _blasterService.Transact(TRANSACTION_getPowerMacros, __data, __reply, 0);
                __reply.ReadException();

                __result = 0 != __reply.ReadInt();

                powerKey = new FENTETRO.Services.Protocol.RemoteAPI.KeyMacro();

                // When size is 0 or negative, no bytes are read for this block and the next read
                // continues with the user record size.
                int size = __reply.ReadInt();
                if (size > 0)
                {
                    var buffer = new byte[size];
                    __reply.ReadByteArray(buffer);
                    int index = 0;
                    // Parsing starts at offset 0 of the freshly read buffer.
                    powerKey.Load(buffer, ref index);
                }

                powerUserRecord = new FENTETRO.Services.Protocol.RemoteAPI.USER_RECORD();

                size = __reply.ReadInt();
                if (size > 0)
                {
                    var buffer = new byte[size];
                    __reply.ReadByteArray(buffer);
                    int index = 0;
                    powerUserRecord.Load(buffer, ref index);
                }
            }
            finally
            {
                __reply.Recycle();
                __data.Recycle();
            }

            return __result;
        }

        /// <summary>
        /// Returns null when the remote side writes a null array, so the null initial value is what
        /// callers see in that case.
        /// </summary>
        public string[] GetModeLockedDevices()
        {
            Parcel __data = Parcel.Obtain();
            Parcel __reply = Parcel.Obtain();
            string[] __result = null;
            try
            {
                __data.WriteInterfaceToken(Descriptor);
                _blasterService.Transact(TRANSACTION_getModeLockedDevices, __data, __reply, 0);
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
        /// Unlike most methods here, failures are logged and swallowed: if Transact, ReadException
        /// or the list read throws, the returned list is empty. A null string list from
        /// CreateStringArrayList makes AddRange throw, which is caught the same way, so callers
        /// always get a non-null list.
        /// </summary>
        public List<string> ExtractPowerDevices()
        {
            Parcel __data = Parcel.Obtain();
            Parcel __reply = Parcel.Obtain();
            var __result = new List<string>();
            try
            {
                __data.WriteInterfaceToken(Descriptor);
                _blasterService.Transact(TRANSACTION_extractPowerDevices, __data, __reply, 0);
                __reply.ReadException();
                var list = __reply.CreateStringArrayList();
                __result.AddRange(list);
            }
            catch(Exception ex)
            {
                Logger.DebugWriteLine("$$$$$$$$$$$ catch exception! ");
                Logger.DebugWriteLine(ex.ToString());
            }
            finally
            {
                __reply.Recycle();
                __data.Recycle();
            }

            return __result;
        }

        /// <summary>
        /// Nulls are normalized before writing: null strings become empty strings and a null toggle
        /// list becomes an empty list, so the remote side always receives all four values. Returns
        /// false when the binder is null or when anything throws, because __result is only set
        /// after a reply int has been read.
        /// </summary>
        public bool SetupModeAndPowerKeys(string volume, string channel, string transport, List<string> PowerToggles)
        {
            Logger.DebugWriteLine ("SetupModeAndPowerKeys...");
            
            Parcel __data = Parcel.Obtain ();
            Parcel __reply = Parcel.Obtain ();
            bool __result = false;
            try
            {
                Logger.DebugWriteLine ("WriteInterfaceToken...");
                // The token must be written before any argument, even though the null checks come
                // after it, because the remote side reads the token first.
                __data.WriteInterfaceToken (Descriptor);

                if (volume == null){
                    Logger.DebugWriteLine ("volume is null!");
                    volume = string.Empty;
                }
                Logger.DebugWriteLine ( " volume WriteIParcel");
                __data.WriteString (volume);

                if (channel == null){
                    Logger.DebugWriteLine ("channel is null!");
                    channel = string.Empty;
                }
                Logger.DebugWriteLine ( " channel WriteIParcel");
                __data.WriteString (channel);

                if (transport == null){
                    Logger.DebugWriteLine ("transport is null!");
                    transport = string.Empty;
                }
                Logger.DebugWriteLine ( " transport WriteIParcel");
                __data.WriteString (transport);

				Logger.DebugWriteLine (" write power toggles");
				if (PowerToggles == null) {
					PowerToggles = new List<string>();
				}
                __data.WriteStringList (PowerToggles);

				Logger.DebugWriteLine (" TRANSACTION_setupModeAndPowerKeys ");
				// A null binder skips the transaction entirely and leaves the result false instead
				// of throwing.
				if (_blasterService != null) {
					_blasterService.Transact (TRANSACTION_setupModeAndPowerKeys, __data, __reply, 0);
					Logger.DebugWriteLine ("read result ");
					__reply.ReadException ();
					Logger.DebugWriteLine ("read result ");
					__result = 0 != __reply.ReadInt ();
				} else {
					Logger.DebugWriteLine ("_blkasterService is null!!!! ");
				}
            }
            catch(Exception ex)
            {
                Logger.DebugWriteLine("$$$$$$$$$$$ catch exception! ");
                Logger.DebugWriteLine(ex.ToString());
            }
            finally
            {
                __reply.Recycle();
                __data.Recycle();
            }

            return __result;
        }

        /// <summary>
        /// Same argument order, null handling and false-on-failure behaviour as
        /// SetupModeAndPowerKeys, but sent under TRANSACTION_setupPortalKeys.
        /// </summary>
        public bool SetupPortalKeys(string volume, string channel, string transport, List<string> PowerToggles)
        {
            Logger.DebugWriteLine("SetupPortalKeys...");

            Parcel __data = Parcel.Obtain();
            Parcel __reply = Parcel.Obtain();
            bool __result = false;
            try
            {
                Logger.DebugWriteLine("WriteInterfaceToken...");
                __data.WriteInterfaceToken(Descriptor);

                if (volume == null)
                {
                    Logger.DebugWriteLine("volume is null!");
                    volume = string.Empty;
                }
                Logger.DebugWriteLine(" volume WriteIParcel");
                __data.WriteString (volume);

                if (channel == null)
                {
                    Logger.DebugWriteLine("channel is null!");
                    channel = string.Empty;
                }
                Logger.DebugWriteLine(" channel WriteIParcel");
                __data.WriteString ( channel);

                if (transport == null)
                {
                    Logger.DebugWriteLine("transport is null!");
                    transport = string.Empty;
                }
                Logger.DebugWriteLine(" transport WriteIParcel");
                __data.WriteString (transport );

                Logger.DebugWriteLine(" write power toggles");
                if (PowerToggles == null)
                {
                    PowerToggles = new List<string>();
                }
                __data.WriteStringList (PowerToggles );

                Logger.DebugWriteLine(" TRANSACTION_setupPortalKeys ");
                if (_blasterService != null)
                {
                    _blasterService.Transact(TRANSACTION_setupPortalKeys, __data, __reply, 0);
                    Logger.DebugWriteLine("read result ");
                    __reply.ReadException();
                    Logger.DebugWriteLine("read result ");
                    __result = 0 != __reply.ReadInt();
                }
                else
                {
                    Logger.DebugWriteLine("_blkasterService is null!!!! ");
                }
            }
            catch (Exception ex)
            {
                Logger.DebugWriteLine("$$$$$$$$$$$ catch exception! ");
                Logger.DebugWriteLine(ex.ToString());
            }
            finally
            {
                __reply.Recycle();
                __data.Recycle();
            }

            return __result;
        }

        /// <summary>
        /// Returns the remote string as read; a null string in the reply gives null.
        /// </summary>
        public string GetReleaseVersion() 
        {
             Parcel __data = Parcel.Obtain();
	         Parcel __reply = Parcel.Obtain();
	         string __result = null;
            try
            {
                __data.WriteInterfaceToken(Descriptor);
                _blasterService.Transact(TRANSACTION_getReleaseVersion, __data, __reply, 0);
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
        /// Sends the buffer as one length-prefixed byte array and treats any nonzero reply int as
        /// success; exceptions propagate, so a false result only means the remote side replied 0.
        /// </summary>
        public bool OTAUpdate(byte[] buffer)
        {
            Parcel __data = Parcel.Obtain();
            Parcel __reply = Parcel.Obtain();
            bool __result = false;
            try
            {
                __data.WriteInterfaceToken(Descriptor);
                __data.WriteByteArray(buffer);
                _blasterService.Transact(TRANSACTION_OTAUpdate, __data, __reply, 0);
                __reply.ReadException();
                __result = 0 != __reply.ReadInt();
            }
            finally
            {
                __reply.Recycle();
                __data.Recycle();
            }

            return __result;
        }

        public FENTETRO.Services.Blaster.PortalBlaster.BatteryStatus GetBatteryStatus()
        {
            Parcel __data = Parcel.Obtain ();
            Parcel __reply = Parcel.Obtain ();
            FENTETRO.Services.Blaster.PortalBlaster.BatteryStatus __result = FENTETRO.Services.Blaster.PortalBlaster.BatteryStatus.Unknown;
            try {
                __data.WriteInterfaceToken (Descriptor);
                _blasterService.Transact (TRANSACTION_getBatteryStatus, __data, __reply, 0);
                __reply.ReadException ();
                // The int is cast straight to the enum with no range check, so a value outside the
                // defined members still comes back as an enum value without a name.
                __result = (FENTETRO.Services.Blaster.PortalBlaster.BatteryStatus)__reply.ReadInt ();
            } finally {
                __reply.Recycle ();
                __data.Recycle ();
            }
            return __result;
        }

        /// <summary>
        /// Sends the callback's own binder object, so the remote side can later transact into it; a
        /// null callback is sent as a null binder.
        /// </summary>
        public void RegisterBatteryStatusCallback(BatteryStatusCallback cb)
        {
            Parcel __data = Parcel.Obtain();
            Parcel __reply = Parcel.Obtain();
            try
            {
                __data.WriteInterfaceToken(Descriptor);
                // AsBinder returns the callback instance itself, so a later unregister call sends
                // the same binder only when it is given the same instance.
                __data.WriteStrongBinder((((cb != null)) ? (cb.AsBinder()) : (null)));
                _blasterService.Transact(TRANSACTION_registerBatteryStatusCallback, __data, __reply, 0);
                __reply.ReadException();
            }
            finally
            {
                __reply.Recycle();
                __data.Recycle();
            }
        }
        

        public void UnregisterBatteryStatusCallback(BatteryStatusCallback cb)
        {
            Parcel __data = Parcel.Obtain();
            Parcel __reply = Parcel.Obtain();
            try
            {
                __data.WriteInterfaceToken(Descriptor);
                __data.WriteStrongBinder((((cb != null)) ? (cb.AsBinder()) : (null)));
                _blasterService.Transact(TRANSACTION_unregisterBatteryStatusCallback, __data, __reply, 0);
                __reply.ReadException();
            }
            finally
            {
                __reply.Recycle();
                __data.Recycle();
            }
        }
    }

    /// <summary>
    /// Local Binder stub that the remote side calls into; incoming transactions run on a binder
    /// thread, so ServiceIsReady handlers run there too, not on the caller's thread.
    /// </summary>
    public class BatteryStatusCallback: Binder, IBatteryStatusCallback
    {
        private const string DESCRIPTOR = "com.fentetro.control.IBatteryStatusCallback";

        /// <summary>
        /// Reserved transaction code used to ask a binder for its interface descriptor; it is
        /// answered by writing DESCRIPTOR.
        /// </summary>
        private const int INTERFACE_TRANSACTION = 1598968902;
        
        public const int TRANSACTION_BatteryStatusUpdate = 1;
        
        /// <summary>
        /// Returning true marks a code as handled; codes this class does not know are passed to the
        /// base implementation.
        /// </summary>
        protected override bool OnTransact(int code, Parcel data, Parcel reply, int flags)
        {
            switch (code)
            {
                case TRANSACTION_BatteryStatusUpdate:
                    {
                        // Checks that the incoming token equals DESCRIPTOR before any argument is
                        // read; on a mismatch it throws instead of reading a status.
                        data.EnforceInterface(DESCRIPTOR);
                        // The status is cast from the int with no range check, the same as in
                        // GetBatteryStatus.
                        var status = (FENTETRO.Services.Blaster.PortalBlaster.BatteryStatus)data.ReadInt();
                        this.BatteryStatusUpdate(status);
                        return true;
                    }
                case INTERFACE_TRANSACTION:
                    {
                        reply.WriteString(DESCRIPTOR);
                        return true;
                    }
            }

            return base.OnTransact(code, data, reply, flags);
        }

        public Android.OS.IBinder AsBinder()
        {
            return this;
        }

        /// <summary>
        /// Raises ServiceIsReady with the status; when no handler is attached, the update is
        /// dropped.
        /// </summary>
        public void BatteryStatusUpdate(FENTETRO.Services.Blaster.PortalBlaster.BatteryStatus status)
        {
            if (ServiceIsReady != null)
                ServiceIsReady(status);

        }

        public delegate void BatteryStatusUpdated(Blaster.PortalBlaster.BatteryStatus status);    // delegate
        public event BatteryStatusUpdated ServiceIsReady;   // event
    }
}
