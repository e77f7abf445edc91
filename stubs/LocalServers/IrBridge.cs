// Stand-in of a Wi-Fi IR bridge on the network, as the app finds and drives one (FENTETRO.Services:
// NCDiscovery/BlasterDiscovery, MiniQSBlaster over TCPDataComm, the UAPI layer, FENTETROBlaster's
// command set). The IR emitter is a device: every IR send is only written to the IR log.
//  - Discovery (UDP, its address:58888): a "SEARCH UEIBLASTER" text packet is answered to the sender's
//    address with "RESPONSE UEIBLASTER" and the UUID (MAC), NID, Platform, Port, KeepAlive and
//    IPAddress headers. Serve it on a 127.x address other than the app's own 127.0.0.1 (the app
//    refuses a bridge at its own address): 127.0.0.2, the app's NCDiscovery.DiscoveryAddress.
//  - Commands (TCP, its address:4000, the port it announces): UAPI packets [options, sequence,
//    application, opcode, payload], fragmented ones joined. UAPI 0x44 (remote info) is answered 0x45
//    with one virtual remote on this port, which tells the app the bridge sends IR itself. Blaster
//    0x41 carries a command [length hi, length lo, command, parameters], or the single byte 0 that
//    stops a held key; the reply is Blaster 0x41 [length, status, data]. Commands: 1 send key
//    (codeset hi, lo, key, flag; held until stopped unless the macro flag 0x80 is set, which sends
//    once and replies), 2 key map, 9 master reset, 11 version, 12 delete codeset, 17 list codesets,
//    34 download codeset (hi, lo, binary). Blaster 0x42 is the app's keep-alive while a key is held.
// Codeset binaries are those of the code database (QuicksetOnlineServer.ToBinary, the companion
// service's format): "QSCB", format 1, the 5 characters of the codeset, the key count, the key ids.
// Downloaded codesets are kept in memory; the IR log (bridge-ir.log in the working folder) gets
// one line per send, as the companion service's: time, call, blaster, codeset, key, duration, result.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LocalServers
{
    public class IrBridge : ILocalServer
    {
        public const string DefaultAddress = "127.0.0.2";
        public const int DefaultDiscoveryPort = 58888;
        public const int DefaultPort = 4000;
        public const string DefaultMac = "00:e0:4c:81:96:3a";
        public const string DefaultVersion = "25.2.7";
        public const string DefaultIRLogFile = "bridge-ir.log";

        private const byte AppUAPI = 0x00, AppBlaster = 0x10;
        private const byte OpCommand = 0x41, OpKeepAlive = 0x42, OpRemoteInfo = 0x44, OpRemoteInfoReply = 0x45;
        private const byte FragmentMask = 0x30, FragmentStart = 0x30, FragmentEnd = 0x10;
        private const byte CmdSendKey = 1, CmdGetKeyMap = 2, CmdMasterReset = 9, CmdGetVersion = 11,
            CmdDeleteCodeset = 12, CmdListCodesets = 17, CmdDownload = 34;
        private const byte MacroFlag = 0x80;
        private const byte StatusOk = 0, StatusInvalidCode = 1, StatusInvalidKey = 3, StatusBadData = 4,
            StatusFormatError = 7, StatusAlreadyExists = 8, StatusUnknown = 0xFF;

        private class Codeset
        {
            public string Id;
            public int[] Keys;
        }

        /// <summary>A key being held on one connection until it is stopped.</summary>
        private class HeldKey
        {
            public string Codeset;
            public int Key;
            public DateTime Start;
        }

        private readonly object _lock = new object();
        private readonly Dictionary<int, Codeset> _memory = new Dictionary<int, Codeset>();
        private readonly List<string> _irLog = new List<string>();
        private readonly IPAddress _address;
        private readonly string _irLogFile;
        private UdpClient _discovery;
        private TcpListener _listener;

        /// <summary>
        /// Serves discovery on address:discoveryPort and commands on address:port (0 = a free port)
        /// once started, as the bridge with the given MAC; the IR log is appended to irLogFile
        /// (default bridge-ir.log in the working folder).
        /// </summary>
        public IrBridge(string address = DefaultAddress, int discoveryPort = DefaultDiscoveryPort, int port = DefaultPort,
            string mac = DefaultMac, string version = DefaultVersion, string irLogFile = null)
        {
            _address = IPAddress.Parse(address);
            DiscoveryPort = discoveryPort;
            Port = port;
            Mac = mac;
            Version = version;
            _irLogFile = irLogFile ?? Path.Combine(Directory.GetCurrentDirectory(), DefaultIRLogFile);
        }

        public string Name { get { return "IR bridge"; } }
        public string Address { get { return string.Format("udp://{0}:{1} (discovery), tcp://{0}:{2}, IR log {3}", _address, DiscoveryPort, Port, _irLogFile); } }
        public int DiscoveryPort { get; private set; }
        public int Port { get; private set; }
        public string Mac { get; private set; }
        public string Version { get; private set; }
        public string IRLogFile { get { return _irLogFile; } }
        /// <summary>How many searches it has answered.</summary>
        public int SearchesAnswered { get; private set; }

        /// <summary>The codesets in its memory.</summary>
        public string[] Codesets
        {
            get { lock (_lock) return _memory.Values.Select(c => c.Id).ToArray(); }
        }

        /// <summary>The IR log lines written so far by this bridge.</summary>
        public string[] IRLog
        {
            get { lock (_lock) return _irLog.ToArray(); }
        }

        public void Start()
        {
            _discovery = new UdpClient(new IPEndPoint(_address, DiscoveryPort));
            DiscoveryPort = ((IPEndPoint)_discovery.Client.LocalEndPoint).Port;
            _listener = new TcpListener(_address, Port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(AnswerSearches) { IsBackground = true, Name = Name }.Start();
            new Thread(Listen) { IsBackground = true, Name = Name }.Start();
        }

        public void Dispose()
        {
            if (_discovery != null)
                _discovery.Close();
            if (_listener != null)
                _listener.Stop();
        }

        #region Discovery

        private void AnswerSearches()
        {
            while (true)
            {
                IPEndPoint sender = null;
                byte[] received;
                try
                {
                    received = _discovery.Receive(ref sender);
                }
                catch (Exception)
                {
                    return;
                }
                string[] lines = Encoding.ASCII.GetString(received).Split(new[] { "\r\n" }, StringSplitOptions.None);
                if (lines[0].Trim() != "SEARCH UEIBLASTER")
                    continue;
                string reply = string.Format("RESPONSE UEIBLASTER\r\nUUID:{0}\r\nNID:IRBridge\r\nPlatform:Hashi\r\nPort:{1}\r\nKeepAlive:true\r\nIPAddress:{2}\r\n\r\n",
                    Mac, Port, _address);
                byte[] bytes = Encoding.ASCII.GetBytes(reply);
                try
                {
                    _discovery.Send(bytes, bytes.Length, sender);
                    SearchesAnswered++;
                }
                catch (SocketException)
                {
                }
            }
        }

        #endregion

        #region Commands

        private void Listen()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                new Thread(() => Serve(client)) { IsBackground = true, Name = Name }.Start();
            }
        }

        /// <summary>
        /// Serves one connection until it closes. The app writes one packet per write and reads one
        /// reply per read; packets that arrive joined are split (Split), fragments joined.
        /// </summary>
        private void Serve(TcpClient client)
        {
            HeldKey held = null;
            List<byte> fragments = null;
            byte[] fragmentHeader = null;
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                byte[] buffer = new byte[4096];
                try
                {
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        foreach (byte[] part in Split(buffer.Take(read).ToArray()))
                        {
                            byte[] packet = part;
                            byte fragment = (byte)(packet[0] & FragmentMask);
                            if (fragment != 0)
                            {
                                if (fragment == FragmentStart)
                                {
                                    fragmentHeader = packet.Take(4).ToArray();
                                    fragments = new List<byte>();
                                }
                                if (fragments == null)
                                    continue;
                                fragments.AddRange(packet.Skip(4));
                                if (fragment != FragmentEnd)
                                    continue;
                                packet = fragmentHeader.Concat(fragments).ToArray();
                                packet[0] &= unchecked((byte)~FragmentMask);
                                fragments = null;
                            }
                            byte[] reply = Answer(packet, ref held);
                            if (reply != null)
                                stream.Write(reply, 0, reply.Length);
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
            lock (_lock)
                Release(ref held, "connection closed");
        }

        /// <summary>
        /// Splits what one read brought into packets: a command's length, a stop's single byte and the
        /// header-only requests tell where a packet ends; anything else runs to the end of the read.
        /// </summary>
        private static IEnumerable<byte[]> Split(byte[] data)
        {
            int i = 0;
            while (data.Length - i >= 4)
            {
                int end = data.Length;
                int rest = data.Length - i - 4;
                if ((data[i] & FragmentMask) == 0 && data[i + 2] == AppBlaster && data[i + 3] == OpCommand && rest >= 1)
                {
                    int length = rest >= 2 ? (data[i + 4] << 8) | data[i + 5] : 0;
                    if (length >= 1 && 2 + length <= rest)
                        end = i + 4 + 2 + length;
                    else if (data[i + 4] == 0)
                        end = i + 5;
                }
                else if ((data[i + 2] == AppBlaster && data[i + 3] == OpKeepAlive) || (data[i + 2] == AppUAPI && data[i + 3] == OpRemoteInfo))
                {
                    end = i + 4;
                }
                yield return data.Skip(i).Take(end - i).ToArray();
                i = end;
            }
        }

        /// <summary>The reply to one whole packet, or null when it gets none.</summary>
        private byte[] Answer(byte[] packet, ref HeldKey held)
        {
            byte sequence = packet[1], app = packet[2], opcode = packet[3];
            byte[] payload = packet.Skip(4).ToArray();
            if (app == AppUAPI && opcode == OpRemoteInfo)
                return Packet(sequence, AppUAPI, OpRemoteInfoReply, new byte[] { 1, (byte)(Port >> 8), (byte)Port });
            if (app != AppBlaster || opcode != OpCommand || payload.Length == 0)
                return null;
            lock (_lock)
            {
                if (payload.Length == 1 && payload[0] == 0)
                {
                    // Stop: the held key has gone out for as long as it was held.
                    Release(ref held, null);
                    return Reply(sequence, StatusOk);
                }
                int length = payload.Length >= 3 ? (payload[0] << 8) | payload[1] : 0;
                if (length < 1 || payload.Length < 2 + length)
                    return Reply(sequence, StatusFormatError);
                byte command = payload[2];
                byte[] args = payload.Skip(3).Take(length - 1).ToArray();
                return Command(sequence, command, args, ref held);
            }
        }

        private byte[] Command(byte sequence, byte command, byte[] args, ref HeldKey held)
        {
            int code = args.Length >= 2 ? (args[0] << 8) | args[1] : -1;
            Codeset codeset = null;
            if (code >= 0)
                _memory.TryGetValue(code, out codeset);
            switch (command)
            {
                case CmdSendKey:
                    {
                        if (args.Length < 4)
                            return Reply(sequence, StatusFormatError);
                        Release(ref held, null);
                        int key = args[2];
                        bool macro = (args[3] & MacroFlag) != 0;
                        byte status = codeset == null ? StatusInvalidCode : codeset.Keys.Contains(key) ? StatusOk : StatusInvalidKey;
                        string name = codeset != null ? codeset.Id : string.Format("0x{0:X4}", code);
                        if (macro || status != StatusOk)
                            LogIR(macro ? "SendKeyMacro" : "SendKey", name, key, 0, status);
                        else
                            held = new HeldKey { Codeset = name, Key = key, Start = DateTime.Now };
                        // A held key is not answered: it goes out until it is stopped.
                        return macro ? Reply(sequence, status) : null;
                    }
                case CmdGetKeyMap:
                    return codeset == null ? Reply(sequence, StatusInvalidCode) : Reply(sequence, StatusOk, codeset.Keys.Select(k => (byte)k).ToArray());
                case CmdMasterReset:
                    // 1 clears the memory, 2 learned codes (none kept), 3 learned and downloaded codesets.
                    if (args.Length >= 1 && (args[0] == 1 || args[0] == 3))
                        _memory.Clear();
                    return Reply(sequence, StatusOk);
                case CmdGetVersion:
                    return Reply(sequence, StatusOk, Encoding.ASCII.GetBytes(Version));
                case CmdDeleteCodeset:
                    return Reply(sequence, codeset != null && _memory.Remove(code) ? StatusOk : StatusInvalidCode);
                case CmdListCodesets:
                    {
                        int[] codes = _memory.Keys.OrderBy(c => c).Take(126).ToArray();
                        List<byte> data = new List<byte> { (byte)codes.Length };
                        foreach (int c in codes)
                            data.AddRange(new[] { (byte)(c >> 8), (byte)c });
                        return Reply(sequence, StatusOk, data.ToArray());
                    }
                case CmdDownload:
                    {
                        if (code < 0)
                            return Reply(sequence, StatusFormatError);
                        Codeset downloaded = ReadBinary(args.Skip(2).ToArray());
                        if (downloaded == null)
                            return Reply(sequence, StatusBadData);
                        if (codeset != null)
                            return Reply(sequence, StatusAlreadyExists);
                        _memory[code] = downloaded;
                        return Reply(sequence, StatusOk);
                    }
                default:
                    return Reply(sequence, StatusUnknown);
            }
        }

        /// <summary>Ends the held key, if any, and logs it with the time it was held.</summary>
        private void Release(ref HeldKey held, string why)
        {
            if (held == null)
                return;
            int duration = (int)(DateTime.Now - held.Start).TotalMilliseconds;
            LogIR(why == null ? "SendKey" : "SendKey (" + why + ")", held.Codeset, held.Key, duration, StatusOk);
            held = null;
        }

        /// <summary>
        /// The codeset a code database binary holds: "QSCB", format 1, the 5 characters of the
        /// codeset, the key count, the key ids; null when the data is not such a binary.
        /// </summary>
        private static Codeset ReadBinary(byte[] data)
        {
            int header = QuicksetOnlineServer.BinaryMagic.Length + 1 + 5 + 1;
            if (data.Length < header || !data.Take(QuicksetOnlineServer.BinaryMagic.Length).SequenceEqual(QuicksetOnlineServer.BinaryMagic)
                || data[QuicksetOnlineServer.BinaryMagic.Length] != QuicksetOnlineServer.BinaryFormat || data.Length != header + data[header - 1])
                return null;
            return new Codeset
            {
                Id = Encoding.ASCII.GetString(data, QuicksetOnlineServer.BinaryMagic.Length + 1, 5).ToUpperInvariant(),
                Keys = data.Skip(header).Select(b => (int)b).ToArray()
            };
        }

        private void LogIR(string call, string codeset, int key, int duration, byte status)
        {
            string line = string.Format("{0:yyyy-MM-ddTHH:mm:ss.fff}\t{1}\tblaster={2}\tcodeset={3}\tkey={4}\tduration={5}\tresult={6}",
                DateTime.Now, call, Mac, codeset, key, duration, status);
            _irLog.Add(line);
            File.AppendAllText(_irLogFile, line + Environment.NewLine);
        }

        /// <summary>A command's reply: [length, status, data], length counting the status and data.</summary>
        private static byte[] Reply(byte sequence, byte status, byte[] data = null)
        {
            data = data ?? new byte[0];
            List<byte> payload = new List<byte> { (byte)Math.Min(255, 1 + data.Length), status };
            payload.AddRange(data);
            return Packet(sequence, AppBlaster, OpCommand, payload.ToArray());
        }

        private static byte[] Packet(byte sequence, byte app, byte opcode, byte[] payload)
        {
            return new byte[] { 0, sequence, app, opcode }.Concat(payload).ToArray();
        }

        #endregion
    }
}
