/*
 * Two xUnit class fixtures start local servers, and the tests reach them through the app's own
 * service classes. The UCE box is reached through BlasterManager's singleton, and the IR bridge
 * through NCDiscovery and MiniQSBlaster. Each fixture is created once before its class's tests and
 * disposed after them, so tests share one server and its logs. Results are checked in the servers'
 * in-memory records and in the log files they write.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using FENTETRO.Nevo.Config;
using FENTETRO.Services;
using FENTETRO.Services.Blaster;
using LocalServers;
using Xunit;

namespace NevoSmart.Tests
{
    /// <summary>
    /// The local UCE set-top box where the app's UCEBlaster looks by default (127.0.0.1:2307), whenever
    /// BlasterManager creates its one (as the app does, under the name UCESetopBox).
    /// </summary>
    public class UceBoxFixture : IDisposable
    {
        public UceSetTopBox Box { get; private set; }

        public UceBoxFixture()
        {
            // Keys are logged to a temp file, which Dispose deletes.
            Box = new UceSetTopBox(keyLogFile: Path.GetTempFileName());
            Box.Start();
            // Clears BlasterManager's cached UCE data before the first test talks to this box.
            BlasterManager.Singleton.UCEResetCachedData();
        }

        public void Dispose()
        {
            // The manager's UCE connection is dropped before the box it points at is stopped.
            BlasterManager.Singleton.UCEDisconnect();
            Box.Dispose();
            File.Delete(Box.KeyLogFile);
        }

        /// <summary>Waits up to 2 s for the box to have received the key (sends get no reply).</summary>
        public UceSetTopBox.ReceivedKey WaitForKey(int key)
        {
            // Polls 40 times at 50 ms, which is 2 s. It returns the latest matching key, or null
            // when none arrived in time.
            for (int i = 0; i < 40; i++)
            {
                UceSetTopBox.ReceivedKey received = Box.Keys.LastOrDefault(k => k.Key == key);
                if (received != null)
                    return received;
                Thread.Sleep(50);
            }
            return null;
        }
    }

    public class UceBoxTests : IClassFixture<UceBoxFixture>
    {
        private readonly UceBoxFixture _fixture;

        public UceBoxTests(UceBoxFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void KeySentThroughTheUceBlasterIsInTheBoxLog()
        {
            // Asks for the blaster by the name the app uses, spelled as the app spells it.
            FENTETROBlaster blaster = BlasterManager.Singleton.GetBlaster("UCESetopBox");
            Assert.IsType<UCEBlaster>(blaster);

            // The send must return true, and the box must then record key 23.
            Assert.True(blaster.SendKey(null, 23, 0, null));

            Assert.NotNull(_fixture.WaitForKey(23));
            // The box also writes the key to its log file as a tab-separated field.
            Assert.Contains(File.ReadAllLines(_fixture.Box.KeyLogFile), l => l.Contains("\tkey=23\t"));
        }

        [Fact]
        public void SwitchModeKeyChangesTheBoxMode()
        {
            // Sends the mode key for "Movie"; the box records the key 3 it received together with
            // its new mode.
            Assert.True(BlasterManager.Singleton.UCESwitchMode(UCEConstants.GetActivityModeKey("Movie"), "Movie"));

            Assert.Equal("Movie", _fixture.WaitForKey(3).Mode);
            // After the cache is cleared, the current mode must come from the box and still read
            // "Movie".
            BlasterManager.Singleton.UCEResetCachedData();
            Assert.Equal("Movie", BlasterManager.Singleton.GetUCECurrentMode());
        }

        [Fact]
        public void ConfigurationImportsAsHomeActivities()
        {
            string configuration = BlasterManager.Singleton.GetUCEConfiguration();

            // The box's configuration, as UTF-8 bytes, is imported against a default
            // configuration. Each activity becomes one device in the returned room, in the box's
            // order.
            Room room = UCE.Import(new MemoryStream(Encoding.UTF8.GetBytes(configuration)), Templates.CreateDefaultConfiguration());
            Assert.Equal(new[] { "TV", "Movie", "Streamer", "Game", "Music" }, room.Devices.Select(d => d.UCEId).ToArray());
            Assert.Equal("Watch TV", room.Devices[0].Label);
            Assert.Equal("O0003", room.Devices[1].CodeSet);
        }

        [Fact]
        public void FirmwareVersionAndDeviceList()
        {
            Assert.Equal("1.2.3", BlasterManager.Singleton.GetUCEFirmwareVersion());
            // The device list is the box's raw text, checked for one device's name attribute.
            string devices = ((UCEBlaster)BlasterManager.Singleton.GetBlaster("UCESetopBox")).GetUCEDeviceList();
            Assert.Contains("n=\"Samsung TV\"", devices);
        }
    }

    /// <summary>
    /// The local IR bridge on 127.0.0.2 (free ports), with the app's discovery search sent to it.
    /// </summary>
    public class IrBridgeFixture : IDisposable
    {
        public IrBridge Bridge { get; private set; }

        public IrBridgeFixture()
        {
            // Ports of 0 let the bridge take free ones, which it then reports. The IR log goes to
            // a temp file that Dispose deletes.
            Bridge = new IrBridge("127.0.0.2", 0, 0, irLogFile: Path.GetTempFileName());
            Bridge.Start();
            // NCDiscovery's address and port are static, so every later search in the process goes
            // to this bridge.
            NCDiscovery.DiscoveryAddress = "127.0.0.2";
            NCDiscovery.DiscoveryPort = Bridge.DiscoveryPort;
        }

        public void Dispose()
        {
            Bridge.Dispose();
            File.Delete(Bridge.IRLogFile);
        }
    }

    public class IrBridgeTests : IClassFixture<IrBridgeFixture>
    {
        private readonly IrBridgeFixture _fixture;

        public IrBridgeTests(IrBridgeFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void DiscoveryFindsTheBridge()
        {
            // Without the companion's setup service the app searches itself (NCDiscovery). CompanionTests
            // binds the companion in this process: its binding is dropped for the search and made again after.
            bool bound = JavaServicesManager.Singleton.SetupService != null;
            // Disposing the manager drops the companion binding, so SetupService is null and
            // discovery falls back to NCDiscovery.
            if (bound)
                JavaServicesManager.Singleton.Dispose();
            try
            {
                Assert.Null(JavaServicesManager.Singleton.SetupService);

                // A 2000 timeout, and exactly one bridge must answer.
                BlasterInfo found = Assert.Single(new BlasterDiscovery(string.Empty).DiscoveryIRBridges(2000));

                Assert.Equal("127.0.0.2", found.Address);
                Assert.Equal(_fixture.Bridge.Mac, found.MACAddress);
                Assert.Equal(_fixture.Bridge.Port, found.Port);
                Assert.Equal(IRBridgePlatform.HashiIRBridge, found.Platform);
                Assert.True(found.IRKeepAlive);
            }
            finally
            {
                // Rebinds only if a binding existed before, leaving the process as the test found
                // it.
                if (bound)
                    JavaServicesManager.InitJavaServicesManager(new global::Android.App.Application());   // as CompanionTests binds it
            }
        }

        [Fact]
        public void DownloadedCodesetAndKeyAreInTheIRLog()
        {
            // Connects over TCP with the address, MAC and port the bridge reported.
            var blaster = new MiniQSBlaster(new TCPDataComm("127.0.0.2", _fixture.Bridge.Mac, _fixture.Bridge.Port));
            try
            {
                Assert.True(blaster.IsValid);
                Assert.Equal(_fixture.Bridge.Version, blaster.FirmwareVersion);
                // The codeset id is turned into its byte form, and a codeset binary with keys 1 to
                // 60 is built to download.
                byte[] code = DeviceTypeHelper.ConvertCodesetToBytes("T0054");
                byte[] binary = QuicksetOnlineServer.ToBinary(new QuicksetOnlineServer.Codeset { Id = "T0054", Keys = Enumerable.Range(1, 60).ToArray() });

                // The download must succeed and the codeset must then appear among the upgrade
                // codes, before key 12 is sent with it.
                Assert.True(blaster.DownLoadDeviceToFDRA(code, binary));
                Assert.Contains(DeviceTypeHelper.ConvertCodesetToShort("T0054"), blaster.ListAllUpgradeCodes());
                Assert.True(blaster.SendKey(code, 12, 0, new byte[0]));
                // Waits 200 ms before StopIR, giving the send time to reach the bridge.
                Thread.Sleep(200);
                Assert.NotNull(blaster.StopIR());

                // Exactly one line in the bridge's IR log must hold this codeset and key; the same
                // line must show result 0 and be in the log file.
                string line = Assert.Single(_fixture.Bridge.IRLog, l => l.Contains("\tcodeset=T0054\tkey=12\t"));
                Assert.Contains("\tresult=0", line);
                Assert.Contains(line, File.ReadAllLines(_fixture.Bridge.IRLogFile));
            }
            finally
            {
                // Runs even when an assert fails, so the TCP connection never outlives the test.
                blaster.Disconnect(true);
                blaster.Dispose();
            }
        }
    }
}
