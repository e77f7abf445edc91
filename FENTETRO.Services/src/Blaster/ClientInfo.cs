/*
 * Describes the phone as a discovery client: IP address, port, ID, MAC and platform, given once to
 * the constructor and exposed as read-only properties. Only the address and port can change later,
 * through SetConnectionInfo. The UDP discovery path uses this to tell bridges where to send their
 * replies.
 */
using System.Net;

namespace FENTETRO.Services.Blaster
{
    public class ClientInfo
    {
        private string _macAddress = string.Empty;
        private string _NevoId = string.Empty;
        private string _Platform = string.Empty;
        private IPAddress _ipAddress;
        private int _port;

        public ClientInfo(IPAddress ip, int port, string nevoId, string mac, string platform)
        {
            _ipAddress = ip;
            _port = port;
            _macAddress = mac;
            _NevoId = nevoId;
            _Platform = platform;
        }

        public IPAddress IPAddress
        {
            get { return _ipAddress; }
        }

        public string MAC
        {
            get { return _macAddress; }
        }

        public string NevoId
        {
            get { return _NevoId; }
        }

        public string Platform
        {
            get { return _Platform; }
        }

        public int Port
        {
            get { return _port; }
        }

        #region Public Functions

        /// <summary>
        /// Replaces the address and port given to the constructor, for example with the discovery
        /// socket's own endpoint.
        /// </summary>
        public void SetConnectionInfo(IPAddress ipAdd, int port)
        {
            _ipAddress = ipAdd;
            _port = port;
        }

        #endregion
    }
}
