// Stand-in of the UCE set-top box the app reaches over TCP (UCEBlaster, UCETCPDataComm and
// UCECommandManager in FENTETRO.Services): QS2 frames, "UEIc", type, subtype, a 16-bit big-endian
// payload size, then the payload. It answers the requests from its data file (Data/UceBox.xml):
//   'C' configuration -> <C><a i="TV" n="Watch TV" s="HDMI 1" />...</C>  (what UCE.Import reads)
//   'M' current mode  -> <C m="TV" />      'V' firmware -> <V r="1.2.3" />
//   'D' device list   -> <D><d n="Samsung TV" t="TV" />...</D>
//   'I' send key, payload [flag, repeat, key, high key]: no reply; a key that is an activity's mode
//       key switches to that activity; key 255 is the app's keep-alive. Every other key is logged.
// Serves on 127.0.0.1:2307, the app's UCEBlaster.UCEAddress / UCEPort.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace LocalServers
{
    public class UceSetTopBox : ILocalServer
    {
        public const int DefaultPort = 2307;
        public const byte KeepAliveKey = 255;
        public const byte RequestConfiguration = 0x43, RequestCurrentMode = 0x4D, RequestDeviceList = 0x44,
            RequestFirmwareVersion = 0x56, SendRemoteKey = 0x49;
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("UEIc");
        private const int HeaderSize = 8;

        public static readonly string DefaultDataFile = Path.Combine(Path.GetDirectoryName(new Uri(typeof(UceSetTopBox).Assembly.CodeBase).LocalPath), "Data", "UceBox.xml");
        public const string DefaultKeyLogFile = "uce-keys.log";

        public class Activity
        {
            public string Id;
            public int Key;
            public string Name;
            public string Source;
        }

        /// <summary>A key the box received: when, the key, its flag and repeat, and the mode after it.</summary>
        public class ReceivedKey
        {
            public DateTime Time;
            public int Key;
            public byte Flag;
            public byte Repeat;
            public string Mode;
        }

        private readonly object _lock = new object();
        private readonly List<Activity> _activities = new List<Activity>();
        private readonly List<KeyValuePair<string, string>> _devices = new List<KeyValuePair<string, string>>();
        private readonly List<ReceivedKey> _keys = new List<ReceivedKey>();
        private readonly string _firmware;
        private readonly string _keyLogFile;
        private string _mode;
        private TcpListener _listener;

        /// <summary>
        /// Serves on 127.0.0.1:port (0 = a free port) once started, from the data file (default
        /// Data/UceBox.xml beside the program), appending each key to keyLogFile (default
        /// uce-keys.log in the working folder).
        /// </summary>
        public UceSetTopBox(int port = DefaultPort, string dataFile = null, string keyLogFile = null)
        {
            Port = port;
            _keyLogFile = keyLogFile ?? Path.Combine(Directory.GetCurrentDirectory(), DefaultKeyLogFile);
            XElement root = XDocument.Load(dataFile ?? DefaultDataFile).Root;
            _firmware = (string)root.Attribute("firmware") ?? "1.0.0";
            foreach (XElement a in root.Elements("activity"))
                _activities.Add(new Activity { Id = (string)a.Attribute("id"), Key = (int)a.Attribute("key"), Name = (string)a.Attribute("name"), Source = (string)a.Attribute("source") });
            foreach (XElement d in root.Elements("device"))
                _devices.Add(new KeyValuePair<string, string>((string)d.Attribute("name"), (string)d.Attribute("type")));
            _mode = (string)root.Attribute("mode") ?? _activities.Select(a => a.Id).FirstOrDefault() ?? string.Empty;
        }

        public string Name { get { return "UCE set-top box"; } }
        public int Port { get; private set; }
        public string Address { get { return string.Format("tcp://127.0.0.1:{0}, key log {1}", Port, _keyLogFile); } }
        public string KeyLogFile { get { return _keyLogFile; } }

        public string CurrentMode
        {
            get { lock (_lock) return _mode; }
        }

        /// <summary>The keys received so far, keep-alives left out.</summary>
        public ReceivedKey[] Keys
        {
            get { lock (_lock) return _keys.ToArray(); }
        }

        /// <summary>How many keep-alive keys arrived.</summary>
        public int KeepAlives { get; private set; }

        public void Start()
        {
            _listener = new TcpListener(IPAddress.Loopback, Port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(Listen) { IsBackground = true, Name = Name }.Start();
        }

        public void Dispose()
        {
            if (_listener != null)
                _listener.Stop();
        }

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

        /// <summary>Reads frames off one connection, however they are split or joined, until it closes.</summary>
        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                List<byte> input = new List<byte>();
                byte[] buffer = new byte[4096];
                try
                {
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        input.AddRange(buffer.Take(read));
                        byte[] frame;
                        while ((frame = NextFrame(input)) != null)
                        {
                            byte[] reply = Answer(frame[4], frame.Skip(HeaderSize).ToArray());
                            if (reply != null)
                                stream.Write(reply, 0, reply.Length);
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>Takes the next whole frame off the input; bytes before a "UEIc" are dropped.</summary>
        private static byte[] NextFrame(List<byte> input)
        {
            while (input.Count >= Magic.Length && !input.Take(Magic.Length).SequenceEqual(Magic))
                input.RemoveAt(0);
            if (input.Count < HeaderSize)
                return null;
            int size = Math.Max(0, (int)(short)((input[6] << 8) | input[7]));
            if (input.Count < HeaderSize + size)
                return null;
            byte[] frame = input.Take(HeaderSize + size).ToArray();
            input.RemoveRange(0, frame.Length);
            return frame;
        }

        /// <summary>The reply frame to one request, or null when the request gets none.</summary>
        private byte[] Answer(byte type, byte[] payload)
        {
            switch (type)
            {
                case RequestConfiguration:
                    lock (_lock)
                        return Frame(type, "<C>" + string.Concat(_activities.Select(a => string.Format("<a i=\"{0}\" n=\"{1}\"{2} />",
                            Escape(a.Id), Escape(a.Name), a.Source == null ? string.Empty : " s=\"" + Escape(a.Source) + "\""))) + "</C>");
                case RequestCurrentMode:
                    return Frame(type, string.Format("<C m=\"{0}\" />", Escape(CurrentMode)));
                case RequestFirmwareVersion:
                    return Frame(type, string.Format("<V r=\"{0}\" />", Escape(_firmware)));
                case RequestDeviceList:
                    lock (_lock)
                        return Frame(type, "<D>" + string.Concat(_devices.Select(d => string.Format("<d n=\"{0}\" t=\"{1}\" />", Escape(d.Key), Escape(d.Value)))) + "</D>");
                case SendRemoteKey:
                    if (payload.Length >= 4)
                        Press(payload[0], payload[1], (payload[3] << 8) | payload[2]);
                    return null;
                default:
                    Console.WriteLine("UCE set-top box: request type 0x{0:X2} not known, not answered", type);
                    return null;
            }
        }

        private void Press(byte flag, byte repeat, int key)
        {
            lock (_lock)
            {
                if (key == KeepAliveKey)
                {
                    KeepAlives++;
                    return;
                }
                Activity activity = _activities.FirstOrDefault(a => a.Key == key);
                if (activity != null)
                    _mode = activity.Id;
                ReceivedKey received = new ReceivedKey { Time = DateTime.Now, Key = key, Flag = flag, Repeat = repeat, Mode = _mode };
                _keys.Add(received);
                File.AppendAllText(_keyLogFile, string.Format("{0:yyyy-MM-ddTHH:mm:ss.fff}\tkey={1}\tflag={2}\trepeat={3}\tmode={4}{5}",
                    received.Time, key, flag, repeat, received.Mode, Environment.NewLine));
            }
        }

        private static byte[] Frame(byte type, string text)
        {
            byte[] payload = Encoding.UTF8.GetBytes(text);
            List<byte> frame = new List<byte>(Magic) { type, 0, (byte)(payload.Length >> 8), (byte)payload.Length };
            frame.AddRange(payload);
            return frame.ToArray();
        }

        private static string Escape(string text)
        {
            return SecurityElement.Escape(text ?? string.Empty);
        }
    }
}
