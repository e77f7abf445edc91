// Replacement of the companion Java service: the state its three binders share (authorisation,
// sessions, the selected blaster and each blaster's memory, the set-up devices) and the IR log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FENTETRO.Services.Encryption;

namespace CompanionService
{
    /// <summary>
    /// Result codes the app's proxies test. Blaster calls: 0 done, 13 no blaster selected or the
    /// link is lost. Setup calls: 0 done, 6 session expired. The rest name the failure.
    /// </summary>
    public static class Result
    {
        public const int Ok = 0;
        public const int Failed = 1;
        public const int UnknownCodeset = 2;
        public const int UnknownKey = 4;
        public const int BadData = 8;
        public const int SessionExpired = 6;
        public const int NotAuthorized = 10;
        public const int NoBlaster = 13;

        /// <summary>
        /// The same status in the numbering of the app's FENTETROBlaster.BlasterReturnStatusCode
        /// (what the setup service's GetLastResultcode answers).
        /// </summary>
        public static int ToBlasterStatus(int result)
        {
            switch (result)
            {
                case Ok: return 1;              // SUCCEEDED
                case UnknownCodeset: return 2;  // INVALID_DEVICE_CODE
                case UnknownKey: return 4;      // INVALID_KEY_CODE
                case BadData: return 8;         // INVALID_DATA_PACKET_FORMAT
                case NoBlaster: return 12;      // NOVALIDCONNECTION
                default: return 0;              // UNKOWN_ERROR
            }
        }

        public static string Describe(int result)
        {
            switch (result)
            {
                case Ok: return "OK";
                case UnknownCodeset: return "Codeset not found";
                case UnknownKey: return "Key not in codeset";
                case BadData: return "Invalid codeset data";
                case SessionExpired: return "Session expired";
                case NotAuthorized: return "Not authorized";
                case NoBlaster: return "No blaster connected";
                default: return "Failed";
            }
        }
    }

    /// <summary>
    /// What a blaster keeps: the codesets downloaded to it, with their key ids, and its key setup.
    /// </summary>
    public class BlasterState
    {
        public BlasterInfo Info;
        public readonly Dictionary<string, int[]> Memory = new Dictionary<string, int[]>(StringComparer.OrdinalIgnoreCase);
        public bool IRKeepAlive;
        public string Release;
        public string VolumeCodeset = string.Empty;
        public string ChannelCodeset = string.Empty;
        public string TransportCodeset = string.Empty;
        public List<string> PowerToggles = new List<string>();
    }

    public class DeviceRecord
    {
        public int Id;
        public string TypeName;
        public string Label;
        public string Codeset;
        public string Brand;
        public string Model;
    }

    public class Companion
    {
        private static readonly TimeSpan SessionIdleTimeout = TimeSpan.FromMinutes(30);

        public readonly object Lock = new object();
        public readonly CodeDatabase Database;
        private readonly string _irLogFile;
        private readonly object _lockLog = new object();

        public readonly Dictionary<string, BlasterState> Blasters = new Dictionary<string, BlasterState>(StringComparer.OrdinalIgnoreCase);
        public readonly List<DeviceRecord> Devices = new List<DeviceRecord>();
        public BlasterState Selected;
        public int LastResult = Result.Ok;
        public int OpenDatabaseId;

        private string _authToken;
        private int _session;
        private int _nextSession = 1;
        private DateTime _sessionUsed;
        private int _nextDeviceId = 1;

        public Companion(CodeDatabase database, string irLogFile)
        {
            Database = database;
            _irLogFile = irLogFile;
            foreach (BlasterInfo info in database.Blasters)
            {
                Blasters[info.Name] = new BlasterState { Info = info, Release = info.Release };
            }
        }

        #region Authorisation and sessions

        /// <summary>
        /// Accepts the app's caller token: the base64 TEA encryption, with one of the database's
        /// secrets, of the randoms of the current 5 s window (give or take 1 s). With no secret in
        /// the database any token of that shape is accepted. Issues the key the app then passes.
        /// </summary>
        public bool Activate(string callerToken)
        {
            byte[] token;
            try
            {
                token = Convert.FromBase64String((callerToken ?? string.Empty).Trim());
            }
            catch (FormatException)
            {
                return false;
            }
            // TEA output: a length int and pairs of ints.
            if (token.Length < 12 || token.Length % 4 != 0 || (token.Length / 4) % 2 != 1)
            {
                return false;
            }
            if (Database.Keys.Count > 0 && !Database.Keys.Any(k => IsCurrentToken(token, k)))
            {
                return false;
            }
            lock (Lock)
            {
                _authToken = Guid.NewGuid().ToString("N");
            }
            return true;
        }

        private static bool IsCurrentToken(byte[] token, byte[] secret)
        {
            try
            {
                // The TEA and random helpers work on sbyte arrays seen as byte arrays; copy them into
                // plain byte arrays before comparing.
                byte[] randoms = Plain(new CryptographyTEA().decryptData(Signed(token), Signed(secret)));
                // The window of now, and the windows of now minus and plus the allowed error (the
                // lower and higher seeds of RandomHelper).
                long now = Java.Lang.JavaSystem.CurrentTimeMillis();
                RandomHelper helper = new RandomHelper();
                foreach (long time in new[] { now, now - helper.ErrorMs, now + helper.ErrorMs })
                {
                    helper.TimeMs = time;
                    helper.CalculateRandoms();
                    if (randoms.SequenceEqual(Plain(helper.RandomBytes)))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static sbyte[] Signed(byte[] bytes)
        {
            sbyte[] copy = new sbyte[bytes.Length];
            Buffer.BlockCopy(bytes, 0, copy, 0, bytes.Length);
            return copy;
        }

        private static byte[] Plain(Array bytes)
        {
            byte[] copy = new byte[Buffer.ByteLength(bytes)];
            Buffer.BlockCopy(bytes, 0, copy, 0, copy.Length);
            return copy;
        }

        public string AuthToken
        {
            get { lock (Lock) { return _authToken; } }
        }

        public bool IsAuthorized(string authKey)
        {
            lock (Lock)
            {
                return _authToken != null && authKey == _authToken;
            }
        }

        /// <summary>
        /// A new session; the one before it is no longer valid.
        /// </summary>
        public int NewSession()
        {
            lock (Lock)
            {
                _session = _nextSession++;
                _sessionUsed = DateTime.UtcNow;
                return _session;
            }
        }

        /// <summary>
        /// Ok, NotAuthorized for a wrong key, SessionExpired for an old, unknown or idle session.
        /// </summary>
        public int CheckSession(int session, string authKey)
        {
            lock (Lock)
            {
                if (!IsAuthorized(authKey))
                {
                    return Result.NotAuthorized;
                }
                if (session == 0 || session != _session || DateTime.UtcNow - _sessionUsed > SessionIdleTimeout)
                {
                    return Result.SessionExpired;
                }
                _sessionUsed = DateTime.UtcNow;
                return Result.Ok;
            }
        }

        #endregion

        #region Devices

        public DeviceRecord AddDevice(string typeName, string label, string codeset, string brand, string model)
        {
            lock (Lock)
            {
                DeviceType type = Database.FindType(typeName);
                if (type == null || string.IsNullOrEmpty(codeset) || codeset.Length != 5)
                {
                    return null;
                }
                // A codeset of the database, or one downloaded to the selected blaster.
                if (Database.FindCodeset(codeset) == null && (Selected == null || !Selected.Memory.ContainsKey(codeset)))
                {
                    return null;
                }
                DeviceRecord device = new DeviceRecord
                {
                    Id = _nextDeviceId++,
                    TypeName = type.Name,
                    Label = label,
                    Codeset = codeset.ToUpperInvariant(),
                    Brand = brand,
                    Model = model
                };
                Devices.Add(device);
                return device;
            }
        }

        public int[] KeysOf(string codeset)
        {
            lock (Lock)
            {
                int[] keys;
                if (Selected != null && Selected.Memory.TryGetValue(codeset ?? string.Empty, out keys))
                {
                    return keys;
                }
                Codeset known = Database.FindCodeset(codeset);
                return known == null ? null : known.Keys;
            }
        }

        public string DevicesXml()
        {
            lock (Lock)
            {
                StringBuilder xml = new StringBuilder("<devices>");
                foreach (DeviceRecord d in Devices)
                {
                    xml.AppendFormat("<device id=\"{0}\" type=\"{1}\" name=\"{2}\" codeset=\"{3}\" brand=\"{4}\" model=\"{5}\" />",
                        d.Id, Escape(d.TypeName), Escape(d.Label), Escape(d.Codeset), Escape(d.Brand), Escape(d.Model));
                }
                xml.Append("</devices>");
                return xml.ToString();
            }
        }

        private static string Escape(string text)
        {
            return System.Security.SecurityElement.Escape(text ?? string.Empty);
        }

        #endregion

        #region IR log

        /// <summary>
        /// One line per IR request or codeset download/removal: time, call, blaster, codeset, key, duration, result.
        /// </summary>
        public void LogIR(string call, string codeset, int key, int duration, int result)
        {
            Log(call, string.Format("codeset={0}\tkey={1}\tduration={2}\tresult={3}", codeset ?? "-", key, duration, result));
        }

        /// <summary>
        /// One line for another request to the blaster (e.g. a firmware update): time, call,
        /// blaster, then the fields given.
        /// </summary>
        public void Log(string call, string fields)
        {
            string line = string.Format("{0:yyyy-MM-ddTHH:mm:ss.fff}\t{1}\tblaster={2}\t{3}",
                DateTime.Now, call, Selected == null ? "-" : Selected.Info.Name, fields);
            lock (_lockLog)
            {
                File.AppendAllText(_irLogFile, line + Environment.NewLine);
            }
        }

        #endregion
    }
}
