/*
 * Represents a text packet made of a request line and Header:Value lines, each ended by CRLF and
 * closed by a blank line, carried as ASCII. Incoming text or bytes are parsed into the inherited
 * header collection and the Request field. GetBytes and GetString write them back in the same
 * form. ParsePacket reads the KeepAlive header into IRKeepAlive, and GetPort reads the Port
 * header.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using FENTETRO.Collections;

namespace FENTETRO.Services.Blaster
{
    public class NCPacket : HeadersAndValues
    {
        #region constants
        private const int DEF_PACKET_SIZE = 4096;
        public const string HEADER_CLIENTVERSION = "CLIENTVER";
        private const string HEADER_DELIMITER = ":";
        public const string HEADER_INFO = "INFO";
        public const string HEADER_IP = "IPAddress";
        public const string HEADER_MAC = "MACAddress";
        public const string HEADER_NEVOID = "NID";
        public const string HEADER_PLATFORM = "Platform";
        public const string HEADER_PORT = "Port";
        public const string HEADER_UUID = "UUID";
        public const string HEADER_KEEPALIVE = "KeepAlive";
        private const string PACKET_EOLN = "\r\n";
        public const string REQUEST_RESPONSE = "RESPONSE UEIBLASTER";
        public const string REQUEST_SEARCH = "SEARCH UEIBLASTER";
        #endregion

        public NCPacket() 
        {
        }

        /// <summary>
        /// A null clientInfo leaves the packet with no headers; otherwise MAC, NID and Platform are
        /// set, with Platform fixed to Android.
        /// </summary>
        public NCPacket(ClientInfo clientInfo)
        {
            if (clientInfo != null)
            {
                this[NCPacket.HEADER_MAC] = clientInfo.MAC;
                this[NCPacket.HEADER_NEVOID] = clientInfo.NevoId;

                this[NCPacket.HEADER_PLATFORM] = "Android";
            }
        }

        public NCPacket(string udpPacket)
        {
            ParsePacket(udpPacket);
        }

        /// <summary>
        /// Decoded as ASCII, so bytes above 0x7F turn into '?' before parsing.
        /// </summary>
        public NCPacket(byte[] udpPacket)
        {
            string sUdpPacket = Encoding.ASCII.GetString(udpPacket, 0, udpPacket.Length);
            ParsePacket(sUdpPacket);
        }

        /// <summary>
        /// First line of the packet, such as SEARCH UEIBLASTER; null until parsed or assigned.
        /// </summary>
        public string Request;

        private IPAddress _recvAddress;
        private int _recvPort;
        private bool _irKeepAlive;

        #region properties

        public IPAddress ReceivedFromAddress
        {
            get { return _recvAddress; }
            set { _recvAddress = value; }
        }

        public int ReceivedFromPort
        {
            get { return _recvPort; }
            set { _recvPort = value; }
        }

        public bool IRKeepAlive
        {
            get { return _irKeepAlive; }
        }

        #endregion

        /// <summary>
        /// Clears all earlier state first, so parsing replaces rather than merges. Lines without a
        /// colon are dropped, including the empty lines that end a packet. A line is split only at
        /// its first colon and both parts are trimmed, so 'IPAddress: fe80::1' gives the value
        /// fe80::1.
        /// </summary>
        private void ParsePacket(string packetText)
        {
            Request = null;
            this.Clear();
            _irKeepAlive = false;

            string[] packetLines = new Regex(PACKET_EOLN).Split(packetText);

            if (packetLines.Length > 0)
            {
                Capacity = packetLines.Length - 1;
                Request = packetLines[0];

                for (int i = 1; i < packetLines.Length; i++)
                {
                    int iPos = packetLines[i].IndexOf(HEADER_DELIMITER);
                    if (iPos != -1)
                    {
                        string sHeader = packetLines[i].Substring(0, iPos);
                        sHeader = sHeader.Trim();
                        string sValue = packetLines[i].Substring(iPos + HEADER_DELIMITER.Length);
                        sValue = sValue.Trim();

                        this[sHeader] = sValue;
                    }
                }

                // check if keep alive flag is there
                string s = this[HEADER_KEEPALIVE];
                if (!string.IsNullOrEmpty(s))
                {
                    // The match ignores case, so TRUE also enables the flag; any other value
                    // leaves it false.
                    _irKeepAlive = string.Compare(s, "true", true) == 0;
                }
            }
        }

        /// <summary>
        /// Writes headers with no space after the colon and ends with an extra CRLF. Request SEARCH
        /// UEIBLASTER with Port 5000 becomes SEARCH UEIBLASTER\r\nPort:5000\r\n\r\n, which
        /// ParsePacket reads back to the same request and headers.
        /// </summary>
        public byte[] GetBytes()
        {
            StringBuilder oText = new StringBuilder(DEF_PACKET_SIZE);

            oText.Append(Request);
            oText.Append(PACKET_EOLN);
            for (int i = 0; i < this.Count; i++)
            {
                oText.Append(GetHeaderByIndex(i));
                oText.Append(HEADER_DELIMITER);
                oText.Append(this[i]);
                oText.Append(PACKET_EOLN);
            }
            oText.Append(PACKET_EOLN);

            return (Encoding.ASCII.GetBytes(oText.ToString()));
        }

        /// <summary>
        /// Returns 0 when the Port header is null, empty or not an integer, because TryParse sets
        /// port to 0 on failure.
        /// </summary>
        public int GetPort()
        {
            int port = 0;
            string sPort = this[HEADER_PORT];

            if (!String.IsNullOrEmpty(sPort))
            {
                int.TryParse(sPort, out port);
            }

            return port;
        }

        /// <summary>
        /// Round-trips through GetBytes, so the text is the ASCII form that would be sent.
        /// </summary>
        public string GetString()
        {
            string sPacket = null;
            byte[] data = GetBytes();
            if (data != null)
            {
                sPacket = Encoding.ASCII.GetString(data, 0, data.Length);
            }

            return sPacket;
        }
    }
}
