/*
 * Wraps a remote Android Binder object in typed C# methods, one per numbered transaction code.
 * Every call follows the same path: obtain a request and a reply Parcel, write the interface token
 * and the arguments in a fixed order, make a blocking Transact, let ReadException surface any
 * remote exception, then unpack the result. Both parcels go back to the pool in a finally block,
 * so they are returned even when Transact or ReadException throws. The only shared state is the
 * IBinder handed to the constructor.
 */
using Android.OS;


namespace FENTETRO.Services {
    /// <summary>
    /// Holds no state of its own apart from the binder, so its methods can be called in any order.
    /// Any ordering the remote service expects, such as activating or opening a database first, is
    /// not enforced here.
    /// </summary>
    public class QuicksetService  {
        /// <summary>
        /// Written as the first item of every request through WriteInterfaceToken. It has to match
        /// the interface name the remote stub checks, or the call fails on the remote side.
        /// </summary>
        public const string Descriptor = "com.fentetro.control.IQuickset";
        /// <summary>
        /// The remote side picks the operation by these codes. Each number must stay paired with
        /// the same argument layout that the receiving side reads.
        /// </summary>
        private const int TRANSACTION_activateQuicksetService = 1;
        private const int TRANSACTION_isOnlineRegistered = 2;
        private const int TRANSACTION_getAuthToken = 3;
        private const int TRANSACTION_addDevice = 4;
        private const int TRANSACTION_getDeviceCodeset = 5;
        private const int TRANSACTION_retrieveDeviceTypes = 6;
        private const int TRANSACTION_retrieveBrands = 7;
        private const int TRANSACTION_retrieveModels = 8;
        private const int TRANSACTION_retrieveCodesets = 9;
        private const int TRANSACTION_retrieveCodesetsByBrand = 10;
        private const int TRANSACTION_retrieveModelFuzzyValues = 11;
        private const int TRANSACTION_setFuzzyThreshold = 12;
        private const int TRANSACTION_getCodesetBinary = 13;
        private const int TRANSACTION_addDeviceWithModel = 14;
        private const int TRANSACTION_openDatabase = 15;
        private const int TRANSACTION_getDevicexXml = 16;
        /// <summary>
        /// Set once in the constructor and never null-checked. A null binder passed in shows up as
        /// a NullReferenceException at the first Transact.
        /// </summary>
        private IBinder _quicksetService;
        public QuicksetService(IBinder service)
        {
            _quicksetService = service;
        }

        /// <summary>
        /// Sends authKey as the only argument and returns the remote int reply read as a boolean.
        /// </summary>
        public bool ActivateQuicksetService(string authKey)
        {
            // Parcels come from a shared pool, so each one must be recycled exactly once and not
            // touched after that.
            Parcel _data = Parcel.Obtain();
            Parcel _reply = Parcel.Obtain();


            try
            {
                // The token has to come before the arguments, because the receiving stub reads it
                // first.
                _data.WriteInterfaceToken(Descriptor);
                _data.WriteString(authKey);
                // Flags value 0 makes this a two-way, synchronous call: the thread blocks until
                // the remote side has filled _reply.
                _quicksetService.Transact(TRANSACTION_activateQuicksetService, _data, _reply, 0);
                // Reads the status header at the front of the reply and throws if the remote side
                // reported an exception. The result can only be read after it.
                _reply.ReadException();
                // The remote side encodes booleans as an int, so any non-zero value, for example 1
                // or -1, counts as true.
                return _reply.ReadInt() != 0;
            }
            finally
            {
                // Placed in finally so pooled parcels are not leaked when the transaction or the
                // exception check throws.
                _reply.Recycle();
                _data.Recycle();
            }
        }


        public  bool IsOnlineRegistered()
        {
            Parcel _data = Parcel.Obtain();
            Parcel _reply = Parcel.Obtain();


            try
            {
                _data.WriteInterfaceToken(Descriptor);
                _quicksetService.Transact(TRANSACTION_isOnlineRegistered, _data, _reply, 0);
                _reply.ReadException();
                return _reply.ReadInt() != 0;
            }
            finally
            {
                _reply.Recycle();
                _data.Recycle();
            }
        }

        public  string GetAuthToken()
        {
            Parcel _data = Parcel.Obtain();
            Parcel _reply = Parcel.Obtain();

            try
            {
                _data.WriteInterfaceToken(Descriptor);
                _quicksetService.Transact(TRANSACTION_getAuthToken, _data, _reply, 0);
                _reply.ReadException();
                return _reply.ReadString();
            }
            finally
            {
                _reply.Recycle();
                _data.Recycle();
            }
        }

        /// <summary>
        /// Writes five strings in the exact order authKey, deviceType, label, codeset, brand.
        /// Swapping two of them would not fail here but would hand the remote side the wrong
        /// fields.
        /// </summary>
        public  QuicksetDevice AddDevice(string authKey, string deviceType, string label, string codeset, string brand)
        {
            Parcel _data = Parcel.Obtain();
            Parcel _reply = Parcel.Obtain();

            QuicksetDevice _result;
            try
            {
                _data.WriteInterfaceToken(Descriptor);
                _data.WriteString(authKey);
                _data.WriteString(deviceType);
                _data.WriteString(label);
                _data.WriteString(codeset);
                _data.WriteString(brand);
                _quicksetService.Transact(TRANSACTION_addDevice, _data, _reply, 0);
                _reply.ReadException();

                // A leading int says whether an object follows. 0 means the remote side returned
                // nothing, and the method then returns null.
                if (0 != _reply.ReadInt())
                {
                    // The device is built from _reply while the parcel is still valid, because the
                    // finally block recycles it before the return.
                    _result = new QuicksetDevice(_reply);
                    
                }else
                {
                    _result = null;
                }

            }
            finally
            {
                _reply.Recycle();
                _data.Recycle();
            }
            // Returned after the finally block has run, so by this point the caller only has the
            // already-built object.
            return _result;
        }
        /// <summary>
        /// deviceId goes over the wire as a 32-bit int after authKey. The reply is a single string.
        /// </summary>
        public  string GetDeviceCodeset(string authKey, int deviceId)
        {
            Parcel _data = Parcel.Obtain();
            Parcel _reply = Parcel.Obtain();

            try
            {
                _data.WriteInterfaceToken(Descriptor);
                _data.WriteString(authKey);
                _data.WriteInt(deviceId);                
                _quicksetService.Transact(TRANSACTION_getDeviceCodeset, _data, _reply, 0);
                _reply.ReadException();
                return _reply.ReadString();
            }
            finally
            {
                _reply.Recycle();
                _data.Recycle();
            }
        }

        public string[] RetrieveDeviceTypes(string authKey)
        {
            Parcel _data = Parcel.Obtain();
            Parcel _reply = Parcel.Obtain();
            try
            {
                _data.WriteInterfaceToken(Descriptor);
                _data.WriteString(authKey);
                _quicksetService.Transact(TRANSACTION_retrieveDeviceTypes, _data, _reply, 0);
                _reply.ReadException();
                // Reads a length-prefixed string array. A negative length encoded by the sender
                // yields null rather than an empty array.
                return _reply.CreateStringArray();
            }
            finally
            {
                _reply.Recycle();
                _data.Recycle();
            }
        }

        /// <summary>
        /// Unlike most methods here, authKey comes last. The order is type, searchString, authKey,
        /// and it must match what the receiver reads.
        /// </summary>
        public string[] RetrieveBrands(string type, string searchString, string authKey)
        {
            Parcel _data = Parcel.Obtain();
            Parcel _reply = Parcel.Obtain();
            try
            {
                _data.WriteInterfaceToken(Descriptor);
                _data.WriteString(type);
                _data.WriteString(searchString);
                _data.WriteString(authKey);
                _quicksetService.Transact(TRANSACTION_retrieveBrands, _data, _reply, 0);
                _reply.ReadException();
                return _reply.CreateStringArray();
            }
            finally
            {
                _reply.Recycle();
                _data.Recycle();
            }
        }

        /// <summary>
        /// Picks models by an integer brandIndex rather than a brand name, followed by the search
        /// text and then authKey.
        /// </summary>
        public string[] RetrieveModels(int brandIndex, string searchString, string authKey)
        {
            Parcel _data = Parcel.Obtain();
            Parcel _reply = Parcel.Obtain();
            try
            {
                _data.WriteInterfaceToken(Descriptor);
                _data.WriteInt(brandIndex);
                _data.WriteString(searchString);
                _data.WriteString(authKey);
                _quicksetService.Transact(TRANSACTION_retrieveModels, _data, _reply, 0);
                _reply.ReadException();
                return _reply.CreateStringArray();
            }
            finally
            {
                _reply.Recycle();
                _data.Recycle();
            }
        }

        /// <summary>
        /// Selects codesets by an integer modelIndex. Only authKey follows it.
        /// </summary>
        public string[] RetrieveCodesets(int modelIndex, string authKey)
        {
            Parcel _data = Parcel.Obtain();
            Parcel _reply = Parcel.Obtain();
            try
            {
                _data.WriteInterfaceToken(Descriptor);
                _data.WriteInt(modelIndex);
                _data.WriteString(authKey);
                _quicksetService.Transact(TRANSACTION_retrieveCodesets, _data, _reply, 0);
                _reply.ReadException();
                return _reply.CreateStringArray();
            }
            finally
            {
                _reply.Recycle();
                _data.Recycle();
            }
        }

        /// <summary>
        /// Same layout as RetrieveCodesets: an int index and then authKey, sent under a different
        /// transaction code.
        /// </summary>
        public string[] RetrieveCodesetsByBrand(int index, string authKey)
        {
            Parcel _data = Parcel.Obtain();
            Parcel _reply = Parcel.Obtain();
            try
            {
                _data.WriteInterfaceToken(Descriptor);
                _data.WriteInt(index);
                _data.WriteString(authKey);
                _quicksetService.Transact(TRANSACTION_retrieveCodesetsByBrand, _data, _reply, 0);
                _reply.ReadException();
                return _reply.CreateStringArray();
            }
            finally
            {
                _reply.Recycle();
                _data.Recycle();
            }
        }

        /// <summary>
        /// Sends count and authKey and reads back a length-prefixed int array. That array may be
        /// null in the same way as the string arrays.
        /// </summary>
        public  int[] RetrieveModelFuzzyValues(int count, string authKey)
        {
            Parcel _data = Parcel.Obtain();
            Parcel _reply = Parcel.Obtain();
            try
            {
                _data.WriteInterfaceToken(Descriptor);
                _data.WriteInt(count);
                _data.WriteString(authKey);
                _quicksetService.Transact(TRANSACTION_retrieveModelFuzzyValues, _data, _reply, 0);
                _reply.ReadException();
                return _reply.CreateIntArray();
            }
            finally
            {
                _reply.Recycle();
                _data.Recycle();
            }
        }

        /// <summary>
        /// Returns the remote int unchanged, without turning it into a boolean.
        /// </summary>
        public  int SetFuzzyThreshold(int threshold, string authKey)
        {
            Parcel _data = Parcel.Obtain();
            Parcel _reply = Parcel.Obtain();
            try
            {
                _data.WriteInterfaceToken(Descriptor);
                _data.WriteInt(threshold);
                _data.WriteString(authKey);
                _quicksetService.Transact(TRANSACTION_setFuzzyThreshold, _data, _reply, 0);
                _reply.ReadException();
                return _reply.ReadInt();
            }
            finally
            {
                _reply.Recycle();
                _data.Recycle();
            }
        }

        /// <summary>
        /// Sends authKey before codeset. The reply is read as a length-prefixed byte array.
        /// </summary>
        public byte[] GetCodesetBinary(string authKey, string codeset)
        {
            Parcel _data = Parcel.Obtain();
            Parcel _reply = Parcel.Obtain();
            try
            {
                _data.WriteInterfaceToken(Descriptor);
                _data.WriteString(authKey);
                _data.WriteString(codeset);
                _quicksetService.Transact(TRANSACTION_getCodesetBinary, _data, _reply, 0);
                _reply.ReadException();
                return _reply.CreateByteArray();
            }
            finally
            {
                _reply.Recycle();
                _data.Recycle();
            }
        }

        /// <summary>
        /// Same as AddDevice with model appended as a sixth string, sent under a separate
        /// transaction code. It uses the same null-flag reply.
        /// </summary>
        public  QuicksetDevice AddDeviceWithModel(string authKey, string deviceType, string label, string codeset, string brand, string model)
        {
            Parcel _data = Parcel.Obtain();
            Parcel _reply = Parcel.Obtain();
            QuicksetDevice _result;
            try
            {
                _data.WriteInterfaceToken(Descriptor);
                _data.WriteString(authKey);
                _data.WriteString(deviceType);
                _data.WriteString(label);
                _data.WriteString(codeset);
                _data.WriteString(brand);
                _data.WriteString(model);
                _quicksetService.Transact(TRANSACTION_addDeviceWithModel, _data, _reply, 0);
                _reply.ReadException();

                if (0 != _reply.ReadInt())
                {
                    _result = new QuicksetDevice(_reply);
                }
                else
                {
                    _result = null;
                }
            }
            finally
            {
                _reply.Recycle();
                _data.Recycle();
            }
            return _result;
        }

        /// <summary>
        /// The first member is pinned to 1, so QSMiniWWDB gets 2. These are the raw ints sent to
        /// the remote side.
        /// </summary>
        public enum DatabaseType {
            QuciksetWWDB = 1,
            QSMiniWWDB
        }


        public bool OpenDatabase(DatabaseType dbType)
        {
            Parcel _data = Parcel.Obtain();
            Parcel _reply = Parcel.Obtain();
            bool _result;
            // The enum travels as its underlying int. A value cast from an int outside 1 and 2
            // would still be sent as is.
            int obj = (int)dbType;
            try
            {
                _data.WriteInterfaceToken( Descriptor);
               _data.WriteInt(obj);
                _quicksetService.Transact(TRANSACTION_openDatabase, _data, _reply, 0);
                _reply.ReadException();
                // Stored in _result and returned after the finally block, with the same
                // non-zero-is-true rule as the other boolean calls.
                _result = _reply.ReadInt() != 0;
            }
            finally
            {
                _reply.Recycle();
                _data.Recycle();
            }
            return _result;
        }

        /// <summary>
        /// Sends only authKey. The reply is unpacked by hand instead of with CreateByteArray.
        /// </summary>
        public byte[] GetDevicesXML(string authKey)
        {
            Parcel _data = Parcel.Obtain();
            Parcel _reply = Parcel.Obtain();
            byte[] _result = null;
            try
            {
                _data.WriteInterfaceToken(Descriptor);
                _data.WriteString(authKey);
                _quicksetService.Transact(TRANSACTION_getDevicexXml, _data, _reply, 0);
                _reply.ReadException();
                // A length int read from the reply decides whether any bytes are read at all.
                var length = _reply.ReadInt();
                // A length of 0 or below leaves _result null, so callers get null rather than an
                // empty array.
                if (length > 0) {
                    _result = new byte[length];
                    // Fills the array allocated just above from the reply parcel.
                    _reply.ReadByteArray(_result);

                }
            }
            finally
            {
                _reply.Recycle();
                _data.Recycle();
            }
            return _result;
        }
    }
}
