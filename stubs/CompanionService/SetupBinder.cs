// Replacement of the companion Java service's setup binder (com.fentetro.control.ISetup):
// sessions, blaster selection and discovery (a Wi-Fi bridge is found when it answers on its
// address: the LocalServers IR bridge), the device list and the Portal top keys.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Android.OS;

namespace CompanionService
{
    public class SetupBinder : ServiceBinder
    {
        public const string DESCRIPTOR = "com.fentetro.control.ISetup";
        private const int TRANSACTION_discoveryIsCompleted = 1;
        private const string BlasterDiscoveryCallbackDescriptor = "com.fentetro.control.IBlasterDiscoveryCallback";
        private const string PortalDiscoveryCallbackDescriptor = "com.fentetro.control.IPortalDiscoveryCallback";

        /// <summary>
        /// How long a search takes before the callback is told.
        /// </summary>
        private const int DiscoveryMilliseconds = 500;
        private const int BridgeConnectMilliseconds = 1000;

        private List<BlasterInfo> _foundBridges = new List<BlasterInfo>();

        public SetupBinder(Companion service) : base(service)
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
                case 1: // GetBlasterVersion()
                    reply.WriteString(Service.Selected == null ? "UNKNOWN" : Service.Selected.Info.Version);
                    return true;
                case 2: // GetLastResultcode() in BlasterReturnStatusCode numbering
                    reply.WriteInt(Result.ToBlasterStatus(Service.LastResult));
                    return true;
                case 3: // SelectBlaster(session, authKey, name)
                    {
                        int session = data.ReadInt();
                        string authKey = data.ReadString();
                        string name = data.ReadString();
                        int result = Service.CheckSession(session, authKey);
                        if (result == Result.Ok)
                        {
                            BlasterState blaster;
                            if (name != null && Service.Blasters.TryGetValue(name, out blaster))
                            {
                                Service.Selected = blaster;
                            }
                            else
                            {
                                result = Result.NoBlaster;
                            }
                        }
                        Service.LastResult = result;
                        Android.Util.Log.Debug("Companion", "SelectBlaster " + (name ?? "null") + ": " + Result.Describe(result));
                        reply.WriteInt(result);
                        return true;
                    }
                case 4: // StartBlasterDiscovery(session, authKey, callback)
                case 5: // StartPortalDiscovery(session, authKey, callback)
                    {
                        int session = data.ReadInt();
                        string authKey = data.ReadString();
                        IBinder callback = data.ReadStrongBinder();
                        int result = Service.CheckSession(session, authKey);
                        if (result == Result.Ok)
                        {
                            StartDiscovery(code == 4 ? "bridge" : "portal", callback);
                        }
                        reply.WriteInt(result);
                        return true;
                    }
                case 6: // GetBlasterInfo(session, authKey) -> discovery packet text per bridge found
                    {
                        int session = data.ReadInt();
                        string authKey = data.ReadString();
                        string[] packets = null;
                        if (Service.CheckSession(session, authKey) == Result.Ok && _foundBridges.Count > 0)
                        {
                            packets = _foundBridges.Select(DiscoveryPacket).ToArray();
                        }
                        reply.WriteStringArray(packets);
                        return true;
                    }
                case 7: // GetDevices(authKey)
                    WriteDevices(reply, Service.IsAuthorized(data.ReadString()) ? Service.Devices : null);
                    return true;
                case 8: // RemoveDevice(session, authKey, id)
                    {
                        int session = data.ReadInt();
                        string authKey = data.ReadString();
                        int id = data.ReadInt();
                        int result = Service.CheckSession(session, authKey);
                        if (result == Result.Ok)
                        {
                            result = Service.Devices.RemoveAll(d => d.Id == id) > 0 ? Result.Ok : Result.Failed;
                        }
                        reply.WriteInt(result);
                        return true;
                    }
                case 9: // GetSession()
                    reply.WriteInt(Service.NewSession());
                    return true;
                case 10: // GetTopKeyDevices(session, authKey) -> volume, transport, channel, toggles
                    {
                        int session = data.ReadInt();
                        string authKey = data.ReadString();
                        BlasterState blaster = Service.Selected;
                        if (Service.CheckSession(session, authKey) != Result.Ok || blaster == null)
                        {
                            WriteDevices(reply, null);
                            return true;
                        }
                        List<DeviceRecord> devices = new List<DeviceRecord>
                        {
                            DeviceFor(blaster.VolumeCodeset),
                            DeviceFor(blaster.TransportCodeset),
                            DeviceFor(blaster.ChannelCodeset)
                        };
                        devices.AddRange(blaster.PowerToggles.Select(DeviceFor).Where(d => d != null));
                        WriteDevices(reply, devices);
                        return true;
                    }
                case 11: // SetupTopKeyDevices(session, authKey, volume, channel, transport, toggles)
                    {
                        int session = data.ReadInt();
                        string authKey = data.ReadString();
                        DeviceRecord volume = ReadDevice(data);
                        DeviceRecord channel = ReadDevice(data);
                        DeviceRecord transport = ReadDevice(data);
                        int count = data.ReadInt();
                        List<DeviceRecord> toggles = new List<DeviceRecord>();
                        for (int i = 0; i < count; i++)
                        {
                            toggles.Add(ReadDevice(data));
                        }
                        int result = Service.CheckSession(session, authKey);
                        if (result == Result.Ok && Service.Selected == null)
                        {
                            result = Result.NoBlaster;
                        }
                        if (result == Result.Ok)
                        {
                            BlasterState blaster = Service.Selected;
                            blaster.VolumeCodeset = CodesetOf(volume);
                            blaster.ChannelCodeset = CodesetOf(channel);
                            blaster.TransportCodeset = CodesetOf(transport);
                            blaster.PowerToggles = toggles.Select(CodesetOf).Where(c => c.Length > 0).ToList();
                            Service.Log("SetupTopKeyDevices", string.Format("volume={0}\tchannel={1}\ttransport={2}\ttoggles={3}",
                                blaster.VolumeCodeset, blaster.ChannelCodeset, blaster.TransportCodeset, string.Join(",", blaster.PowerToggles)));
                        }
                        reply.WriteInt(result);
                        return true;
                    }
            }
            return false;
        }

        private static string CodesetOf(DeviceRecord device)
        {
            return device == null || device.Codeset == null ? string.Empty : device.Codeset;
        }

        /// <summary>
        /// The set-up device with the codeset, or a device made from the codeset alone; null for
        /// no codeset.
        /// </summary>
        private DeviceRecord DeviceFor(string codeset)
        {
            if (string.IsNullOrEmpty(codeset))
            {
                return null;
            }
            DeviceRecord device = Service.Devices.FirstOrDefault(d => string.Equals(d.Codeset, codeset, StringComparison.OrdinalIgnoreCase));
            if (device == null)
            {
                Codeset known = Service.Database.FindCodeset(codeset);
                DeviceType type = Service.Database.Types.FirstOrDefault(t => t.Letter == codeset.Substring(0, 1).ToUpperInvariant());
                device = new DeviceRecord
                {
                    Id = -1,
                    Codeset = codeset,
                    Brand = known == null ? null : known.Brand,
                    TypeName = type == null ? null : type.Name,
                    Label = type == null ? codeset : type.Name
                };
            }
            return device;
        }

        /// <summary>
        /// The search runs on its own thread: after DiscoveryMilliseconds the blasters of the kind
        /// in the database are the ones found, and the callback gets status 0 and their names.
        /// </summary>
        private void StartDiscovery(string kind, IBinder callback)
        {
            string descriptor = kind == "bridge" ? BlasterDiscoveryCallbackDescriptor : PortalDiscoveryCallbackDescriptor;
            Thread thread = new Thread(() =>
            {
                Thread.Sleep(DiscoveryMilliseconds);
                string[] names;
                lock (Service.Lock)
                {
                    List<BlasterInfo> found = Service.Database.Blasters.Where(b => b.Kind == kind && (kind != "bridge" || Answers(b))).ToList();
                    if (kind == "bridge")
                    {
                        _foundBridges = found;
                    }
                    names = found.Select(b => b.Name).ToArray();
                }
                if (callback != null)
                {
                    Parcel data = Parcel.Obtain();
                    Parcel reply = Parcel.Obtain();
                    try
                    {
                        data.WriteInterfaceToken(descriptor);
                        data.WriteInt(Result.Ok);
                        data.WriteStringArray(names);
                        callback.Transact(TRANSACTION_discoveryIsCompleted, data, reply, 0);
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine("CompanionService: discovery callback failed: " + ex.Message);
                    }
                    finally
                    {
                        reply.Recycle();
                        data.Recycle();
                    }
                }
            });
            thread.IsBackground = true;
            thread.Name = "CompanionService discovery";
            thread.Start();
        }

        /// <summary>
        /// A Wi-Fi bridge is found when it is on the network: it takes a connection on its address
        /// and port within BridgeConnectMilliseconds.
        /// </summary>
        internal static bool Answers(BlasterInfo bridge)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    return client.ConnectAsync(bridge.Address, bridge.Port).Wait(BridgeConnectMilliseconds) && client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The bridge's answer as the app's NCPacket reads it: response line, Header:Value lines,
        /// CRLF each, blank line at the end.
        /// </summary>
        private static string DiscoveryPacket(BlasterInfo bridge)
        {
            StringBuilder packet = new StringBuilder();
            packet.Append("RESPONSE UEIBLASTER\r\n");
            packet.Append("UUID:").Append(bridge.Name).Append("\r\n");
            packet.Append("NID:").Append(bridge.Name).Append("\r\n");
            if (!string.IsNullOrEmpty(bridge.Platform))
            {
                packet.Append("Platform:").Append(bridge.Platform).Append("\r\n");
            }
            packet.Append("Port:").Append(bridge.Port).Append("\r\n");
            packet.Append("KeepAlive:").Append(bridge.KeepAlive ? "true" : "false").Append("\r\n");
            packet.Append("IPAddress:").Append(bridge.Address).Append("\r\n");
            packet.Append("\r\n");
            return packet.ToString();
        }
    }
}
