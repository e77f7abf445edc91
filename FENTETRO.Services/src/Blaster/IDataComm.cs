using System;


namespace FENTETRO.Services.Blaster
{
    /// <summary>
    /// Interface for data transport used to transmit and receive queue file packets between two hosts.
    /// </summary>
    public interface IDataComm : IDisposable
    {
        #region  Methods

        /// <summary>
        /// Connect to remote host.
        /// </summary>
        /// <returns>True if successful; false otherwise</returns>
        bool Connect();

        /// <summary>
        /// Disonnect from remote host
        /// </summary>
        void Disconnect();
        /// <summary>
        /// When immediateDisconnect is false, the implementation chooses how the disconnect is
        /// carried out.
        /// </summary>
        void Disconnect(bool immediateDisconnect);

        /// <summary>
        /// Read bytes from remote host.
        /// </summary>
        /// <returns>Collection of bytes</returns>
        byte[] ReadBytes();

        /// <summary>
        /// Writes bytes to the remote host.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="commandOptions">Specifies the packet should be sent ahead of other packets in queue.</param>
        /// <returns>True if successul; false otherwise</returns>
        bool WriteBytes(byte[] buffer, byte commandOptions);

        /// <summary>
        /// Writes bytes to the remote host.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <returns>True if successul; false otherwise</returns>
        bool WriteBytes(byte[] buffer);

        #endregion

        #region  Properties

        /// <summary>
        /// Gets the connection address.
        /// </summary>
        string Address { get; }
        /// <summary>
        /// Identifier of this comm link, kept separate from Address and Name.
        /// </summary>
        string CommId  { get; }

        /// <summary>
        /// Gets the type (e.g. TCP/Serial/WifiDirect/BLE) of the data comm.
        /// </summary>
        DataCommType CommType { get; }

        /// <summary>
        /// Gets a value indicating whether a connection is active.
        /// </summary>
        /// <value><c>true</c> if connected; otherwise, <c>false</c>.</value>
        bool IsConnected { get; }

        /// <summary>
        /// Gets the name of the remote host.
        /// </summary>
        /// <value>The name of the host.</value>
        string Name { get; }

        #endregion

        #region  Events

        /// <summary>
        /// Occurs when new data is available.
        /// </summary>
        event DataAvailableHandler DataAvailableEvent;

        #endregion
    };
}
