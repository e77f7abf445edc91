/*
 * Abstract base for byte-oriented communication channels: each instance gets a 256-byte protected
 * buffer, subclasses supply connecting, reading and writing, and the base supplies default
 * property values and the dispose pattern that subclasses extend through Dispose(bool).
 */
using System.Runtime.ExceptionServices;
using System;

namespace FENTETRO.Services.Blaster
{
    ///<summary>
    /// Summary description for DataComm.
    ///</summary>
    public abstract class DataComm : IDataComm, IDisposable
    {
        public const int BUFFER_SIZE = 256;
        protected byte[] _buffer;

        /// <summary>
        /// Static, so this one-byte array is shared by every instance.
        /// </summary>
        public static readonly byte[] WAKUPPACKET = new byte[1];

        /// <summary>
        ///     Constructor
        /// </summary>
        public DataComm()
        {
            try
            {
                _buffer = new byte[BUFFER_SIZE];
            }
            catch (Exception)
            {
                // Any allocation failure surfaces as a general Exception with this fixed message.
                throw (new Exception("Unable to allocate memory in DataComm"));
            }            
        }

        /// <summary>
        ///     Destructor
        /// </summary>
        ~DataComm()
        {
            // Runs only when Dispose() was never called.
            Dispose(false);
        }

        #region Implementation IDataComm
        public abstract bool Connect();
        public abstract void Disconnect();
        public abstract void Disconnect(bool immediateDisconnect);
        public abstract byte[] ReadBytes();
        public virtual bool WriteBytes(byte[] buffer)
        {
            // Always forwards to the abstract overload with commandOptions 8.
            return this.WriteBytes(buffer, 8);
        }
        public abstract bool WriteBytes(byte[] buffer, byte commandOptions);
        public abstract event DataAvailableHandler DataAvailableEvent;

        protected string _address = string.Empty;
        public virtual string Address
        {
            get { return _address; }
        }

        public virtual string CommId
        {
            get { return string.Empty; }
        }

        public virtual DataCommType CommType
        {
            // These base values apply until a subclass overrides them.
            get { return DataCommType.Unknown; }
        }

        public virtual bool IsConnected
        {
            get { return false; }
        }

        public virtual string Name
        {
            get { return string.Empty; }
        }

        public virtual int Port
        {
            get { return 0; }
        }

        /// <summary>
        /// Empty in the base; subclasses override it to release resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Keeps the finalizer from running Dispose(false) after explicit disposal.
            GC.SuppressFinalize(this);
        }
        #endregion // Implementation IDataComm
    }
}
