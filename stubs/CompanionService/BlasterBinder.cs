// Replacement of the companion Java service's com.fentetro.control.IBlaster binder: IR sends and master resets
// (written to the IR log) and the selected blaster's memory of downloaded codesets. For a selected Wi-Fi
// bridge, sends, stops and codeset downloads go to the bridge in its command protocol (the LocalServers
// IR bridge: UAPI packets, Blaster 0x41 commands) and their result is the bridge's answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Android.OS;

namespace CompanionService
{
    public class BlasterBinder : ServiceBinder
    {
        public const string DESCRIPTOR = "com.fentetro.control.IBlaster";
        private const string BatteryCallbackDescriptor = "com.fentetro.control.IBatteryStatusCallback";
        private const int TRANSACTION_BatteryStatusUpdate = 1;

        private readonly List<IBinder> _batteryCallbacks = new List<IBinder>();

        /// <summary>
        /// How long the blaster takes to flash a firmware image.
        /// </summary>
        private const int OTAFlashMilliseconds = 2000;

        /// <summary>
        /// How long the blaster takes to report its battery state.
        /// </summary>
        private const int BatteryReadMilliseconds = 500;

        /// <summary>
        /// How long the bridge has to take a connection, and to answer a command.
        /// </summary>
        private const int BridgeConnectMilliseconds = 1000;
        private const int BridgeAnswerMilliseconds = 2000;

        /// <summary>
        /// The bridge's commands and status codes (Blaster 0x41): send key (macro flag 0x80: once,
        /// answered), download codeset; the single byte 0 stops a held key.
        /// </summary>
        private const byte BridgeSendKey = 1, BridgeDownload = 34, BridgeMacroFlag = 0x80;
        private const byte BridgeOk = 0, BridgeInvalidCode = 1, BridgeInvalidKey = 3, BridgeBadData = 4, BridgeAlreadyExists = 8;

        /// <summary>
        /// The connection a held key goes out on until StopIR: the bridge holds a key on the
        /// connection that sent it and ends it when that connection closes.
        /// </summary>
        private TcpClient _bridgeLink;
        private byte _bridgeSequence;

        public BlasterBinder(Companion service) : base(service)
        {
        }

        public override string Descriptor
        {
            get { return DESCRIPTOR; }
        }

        protected override bool Handle(int code, Parcel data, Parcel reply)
        {
            switch (code)
            {
                case 1: // SendIR(codeset, keyId, duration)
                    {
                        string codeset = data.ReadString();
                        int key = data.ReadInt();
                        int duration = data.ReadInt();
                        reply.WriteInt(SendIR("SendIR", codeset, key, duration));
                        return true;
                    }
                case 2: // SendIRMacro(codeset, keyId)
                    {
                        string codeset = data.ReadString();
                        int key = data.ReadInt();
                        reply.WriteInt(SendIR("SendIRMacro", codeset, key, 0));
                        return true;
                    }
                case 3: // StopIR()
                    {
                        int result = Service.Selected == null ? Result.NoBlaster
                            : Service.Selected.Info.Kind == "bridge" ? Bridge(new byte[] { 0 }, false) : Result.Ok;
                        Service.LastResult = result;
                        Service.LogIR("StopIR", null, 0, 0, result);
                        reply.WriteInt(result);
                        return true;
                    }
                case 4: // GetKeyMap(codeset) -> key ids of a downloaded codeset, null otherwise
                    {
                        string codeset = data.ReadString();
                        int[] keys = null;
                        if (Service.Selected != null)
                        {
                            Service.Selected.Memory.TryGetValue(codeset ?? string.Empty, out keys);
                        }
                        reply.WriteIntArray(keys);
                        return true;
                    }
                case 5: // Download(codeset, binary)
                    {
                        string codeset = data.ReadString();
                        byte[] binary = data.CreateByteArray();
                        reply.WriteInt(Download(codeset, binary));
                        return true;
                    }
                case 6: // DownloadCodeset(authKey, codeset): from the database
                    {
                        string authKey = data.ReadString();
                        string codeset = data.ReadString();
                        int result;
                        if (!Service.IsAuthorized(authKey))
                        {
                            result = Result.NotAuthorized;
                        }
                        else
                        {
                            Codeset known = Service.Database.FindCodeset(codeset);
                            result = known == null ? Result.UnknownCodeset : Download(codeset, CodeDatabase.ToBinary(known));
                        }
                        Service.LastResult = result;
                        reply.WriteInt(result);
                        return true;
                    }
                case 7: // RemoveCodeset(codeset)
                    {
                        string codeset = data.ReadString();
                        int result = Service.Selected == null ? Result.NoBlaster
                            : Service.Selected.Memory.Remove(codeset ?? string.Empty) ? Result.Ok : Result.UnknownCodeset;
                        Service.LastResult = result;
                        Service.LogIR("RemoveCodeset", codeset, 0, 0, result);
                        reply.WriteInt(result);
                        return true;
                    }
                case 8: // HasCodeset(codeset) -> 0 when in the blaster's memory
                    {
                        string codeset = data.ReadString();
                        int result = Service.Selected == null ? Result.NoBlaster
                            : Service.Selected.Memory.ContainsKey(codeset ?? string.Empty) ? Result.Ok : Result.UnknownCodeset;
                        reply.WriteInt(result);
                        return true;
                    }
                case 9: // IsLocked()
                    WriteBool(reply, false);
                    return true;
                case 10: // GetError(code)
                    reply.WriteString(Result.Describe(data.ReadInt()));
                    return true;
                case 11: // RemoveUnusedCodes(codesets in use)
                    {
                        IList<string> used = data.CreateStringArrayList() ?? new List<string>();
                        int result = Result.NoBlaster;
                        if (Service.Selected != null)
                        {
                            foreach (string codeset in Service.Selected.Memory.Keys.ToList())
                            {
                                if (!used.Contains(codeset, StringComparer.OrdinalIgnoreCase))
                                {
                                    Service.Selected.Memory.Remove(codeset);
                                }
                            }
                            result = Result.Ok;
                        }
                        reply.WriteInt(result);
                        return true;
                    }
                case 12: // HasLocalIRBLaster()
                    WriteBool(reply, Service.Database.Blasters.Any(b => b.Kind == "local"));
                    return true;
                case 13: // ListAllUpgradeCodes() -> 16-bit codes of the codesets in memory
                    {
                        int[] codes = Service.Selected == null ? null
                            : Service.Selected.Memory.Keys.Select(c => Service.Database.ToBlasterCode(c)).Where(c => c >= 0).ToArray();
                        reply.WriteIntArray(codes);
                        return true;
                    }
                case 14: // MasterReset(level): 0 all, 1 learned codes (none kept here), 2 downloads and learned
                    {
                        int level = data.ReadInt();
                        int result = Result.NoBlaster;
                        if (Service.Selected != null)
                        {
                            if (level != 1)
                            {
                                Service.Selected.Memory.Clear();
                            }
                            result = Result.Ok;
                        }
                        Service.Log("MasterReset", string.Format("level={0}\tresult={1}", level, result));
                        reply.WriteInt(result);
                        return true;
                    }
                case 15: // ClearLockStatus()
                    reply.WriteInt(Result.Ok);
                    return true;
                case 16: // GetLastBlasterReturnStatusCode()
                    reply.WriteInt(Service.LastResult);
                    return true;
                case 17: // SetIRKeepAlive(byte)
                    {
                        bool keepAlive = data.ReadByte() != 0;
                        if (Service.Selected != null)
                        {
                            Service.Selected.IRKeepAlive = keepAlive;
                        }
                        WriteBool(reply, Service.Selected != null);
                        return true;
                    }
                case 18: // GetKeyMacro -> bool, size + KeyMacro, size + USER_RECORD (no power macro kept)
                    WriteBool(reply, false);
                    reply.WriteInt(0);
                    reply.WriteInt(0);
                    return true;
                case 19: // extractModeLockedDevices
                case 28: // GetModeLockedDevices() -> the volume, channel and transport codesets set
                    {
                        string[] locked = null;
                        if (Service.Selected != null)
                        {
                            locked = new[] { Service.Selected.VolumeCodeset, Service.Selected.ChannelCodeset, Service.Selected.TransportCodeset }
                                .Where(c => !string.IsNullOrEmpty(c)).ToArray();
                        }
                        reply.WriteStringArray(locked);
                        return true;
                    }
                case 20: // SetupModeAndPowerKeys(volume, channel, transport, toggles)
                case 27: // SetupPortalKeys(volume, channel, transport, toggles)
                    {
                        string volume = data.ReadString();
                        string channel = data.ReadString();
                        string transport = data.ReadString();
                        IList<string> toggles = data.CreateStringArrayList();
                        BlasterState blaster = Service.Selected;
                        if (blaster != null)
                        {
                            blaster.VolumeCodeset = volume ?? string.Empty;
                            blaster.ChannelCodeset = channel ?? string.Empty;
                            blaster.TransportCodeset = transport ?? string.Empty;
                            blaster.PowerToggles = toggles == null ? new List<string>() : toggles.ToList();
                        }
                        WriteBool(reply, blaster != null);
                        return true;
                    }
                case 21: // GetReleaseVersion()
                    reply.WriteString(Service.Selected == null ? null : Service.Selected.Release);
                    return true;
                case 22: // OTAUpdate(image): flashing takes OTAFlashMilliseconds; logged
                    {
                        byte[] image = data.CreateByteArray();
                        bool updated = Service.Selected != null && image != null && image.Length > 0;
                        string release = Service.Selected == null ? null : Service.Selected.Release;
                        if (updated)
                        {
                            Thread.Sleep(OTAFlashMilliseconds);
                            if (!string.IsNullOrEmpty(Service.Database.UpdatedRelease))
                            {
                                Service.Selected.Release = Service.Database.UpdatedRelease;
                            }
                        }
                        Service.Log("OTAUpdate", string.Format("bytes={0}\trelease={1}->{2}\tresult={3}",
                            image == null ? 0 : image.Length, release ?? "-", Service.Selected == null ? "-" : Service.Selected.Release, updated ? Result.Ok : Result.Failed));
                        WriteBool(reply, updated);
                        return true;
                    }
                case 23: // GetBatteryStatus()
                    reply.WriteInt(BatteryStatus());
                    return true;
                case 24: // RegisterBatteryStatusCallback(binder): told the state once the blaster
                         // has reported it (BatteryReadMilliseconds later, from a thread of the service)
                    {
                        IBinder callback = data.ReadStrongBinder();
                        if (callback != null && !_batteryCallbacks.Contains(callback))
                        {
                            _batteryCallbacks.Add(callback);
                            int status = BatteryStatus();
                            new Thread(() =>
                            {
                                Thread.Sleep(BatteryReadMilliseconds);
                                NotifyBattery(callback, status);
                            }) { IsBackground = true, Name = "CompanionService battery" }.Start();
                        }
                        return true;
                    }
                case 25: // UnregisterBatteryStatusCallback(binder)
                    {
                        IBinder callback = data.ReadStrongBinder();
                        _batteryCallbacks.Remove(callback);
                        return true;
                    }
                case 26: // ExtractPowerDevices()
                    reply.WriteStringList(Service.Selected == null ? new List<string>() : Service.Selected.PowerToggles);
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Sends a key of a codeset the blaster holds and writes it to the IR log; NoBlaster with
        /// no blaster selected or a bridge that does not answer, UnknownCodeset or UnknownKey when the
        /// blaster cannot send it. A bridge gets the key (held until StopIR unless a macro) and answers.
        /// </summary>
        private int SendIR(string call, string codeset, int key, int duration)
        {
            int result;
            int[] keys = null;
            if (Service.Selected == null)
            {
                result = Result.NoBlaster;
            }
            else if (codeset == null || !Service.Selected.Memory.TryGetValue(codeset, out keys))
            {
                result = Result.UnknownCodeset;
            }
            else if (!keys.Contains(key))
            {
                result = Result.UnknownKey;
            }
            else if (Service.Selected.Info.Kind == "bridge")
            {
                bool macro = call == "SendIRMacro";
                int code = Service.Database.ToBlasterCode(codeset);
                result = Bridge(new byte[] { BridgeSendKey, (byte)(code >> 8), (byte)code, (byte)key, macro ? BridgeMacroFlag : (byte)0 }, !macro);
            }
            else
            {
                result = Result.Ok;
            }
            Service.LastResult = result;
            Service.LogIR(call, codeset, key, duration, result);
            return result;
        }

        /// <summary>
        /// Sends one command to the selected Wi-Fi bridge at its address and port and returns its
        /// answer as a result; NoBlaster when it takes no connection or does not answer (it was
        /// unplugged or left the network). A held key is not answered: it stays on its connection
        /// until the stop (the single byte 0), which goes on that connection and is answered.
        /// </summary>
        private int Bridge(byte[] command, bool held)
        {
            BlasterInfo bridge = Service.Selected.Info;
            TcpClient link = _bridgeLink;
            _bridgeLink = null;
            if (link != null && command.Length > 1)
            {
                link.Close();
                link = null;
            }
            try
            {
                if (link == null)
                {
                    link = new TcpClient();
                    if (!link.ConnectAsync(bridge.Address, bridge.Port).Wait(BridgeConnectMilliseconds))
                    {
                        return Result.NoBlaster;
                    }
                }
                // [options, sequence, application Blaster 0x10, opcode 0x41, length hi, length lo, command...]
                List<byte> packet = new List<byte> { 0, ++_bridgeSequence, 0x10, 0x41 };
                if (command.Length > 1)
                {
                    packet.AddRange(new[] { (byte)(command.Length >> 8), (byte)command.Length });
                }
                packet.AddRange(command);
                NetworkStream stream = link.GetStream();
                stream.Write(packet.ToArray(), 0, packet.Count);
                if (held)
                {
                    _bridgeLink = link;
                    return Result.Ok;
                }
                // The answer: [options, sequence, 0x10, 0x41, length, status, data].
                stream.ReadTimeout = BridgeAnswerMilliseconds;
                byte[] answer = new byte[6];
                for (int read = 0, n; read < answer.Length; read += n)
                {
                    if ((n = stream.Read(answer, read, answer.Length - read)) == 0)
                    {
                        return Result.NoBlaster;
                    }
                }
                switch (answer[5])
                {
                    case BridgeOk: return Result.Ok;
                    case BridgeAlreadyExists: return command[0] == BridgeDownload ? Result.Ok : Result.Failed;
                    case BridgeInvalidCode: return Result.UnknownCodeset;
                    case BridgeInvalidKey: return Result.UnknownKey;
                    case BridgeBadData: return Result.BadData;
                    default: return Result.Failed;
                }
            }
            catch (Exception)
            {
                return Result.NoBlaster;
            }
            finally
            {
                if (link != _bridgeLink)
                {
                    link.Close();
                }
            }
        }

        /// <summary>
        /// Stores a codeset binary in the selected blaster's memory (replacing an older copy); a
        /// Wi-Fi bridge gets it first, and keeps it when it already has it.
        /// </summary>
        private int Download(string codeset, byte[] binary)
        {
            int result;
            int[] keys = CodeDatabase.ReadBinary(codeset, binary);
            if (Service.Selected == null)
            {
                result = Result.NoBlaster;
            }
            else if (keys == null)
            {
                result = Result.BadData;
            }
            else
            {
                result = Result.Ok;
                if (Service.Selected.Info.Kind == "bridge")
                {
                    int code = Service.Database.ToBlasterCode(codeset);
                    result = Bridge(new byte[] { BridgeDownload, (byte)(code >> 8), (byte)code }.Concat(binary).ToArray(), false);
                }
                if (result == Result.Ok)
                {
                    Service.Selected.Memory[codeset.ToUpperInvariant()] = keys;
                }
            }
            Service.LastResult = result;
            Service.LogIR("Download", codeset, 0, 0, result);
            return result;
        }

        private int BatteryStatus()
        {
            return Service.Selected == null ? 0 : Service.Selected.Info.Battery;
        }

        /// <summary>
        /// Calls the app's battery callback binder (code 1, the status as an int).
        /// </summary>
        private static void NotifyBattery(IBinder callback, int status)
        {
            Parcel data = Parcel.Obtain();
            Parcel reply = Parcel.Obtain();
            try
            {
                data.WriteInterfaceToken(BatteryCallbackDescriptor);
                data.WriteInt(status);
                callback.Transact(TRANSACTION_BatteryStatusUpdate, data, reply, 0);
            }
            finally
            {
                reply.Recycle();
                data.Recycle();
            }
        }
    }
}
