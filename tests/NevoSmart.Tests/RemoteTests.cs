using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml.Linq;
using FENTETRO.Nevo.Actions;
using FENTETRO.Nevo.Config;
using FENTETRO.NevoCommon.Actions;
using FENTETRO.Services;
using LocalServers;
using Xunit;

namespace NevoSmart.Tests
{
    // The remote: keys, volume, power and input, key editing and the mini remote, each from
    // the first start: a Samsung TV is added through the app's Add device wizard (on the tablet's own
    // IR, LOCALIR), then the job. Then the rules those jobs rest on.
    public class RemoteTests
    {
        // Welcome, Skip tour, menu, Add device, TV, Samsung, Power worked, Menu worked, Finish.
        static readonly string[] AddSamsungTv =
        {
            "wait 6000", "tap 1139 764", "wait 1500", "tap 1204 30", "wait 3000",
            "tap 1160 30", "wait 1000", "tap 1050 104", "wait 2000", "tap 630 212", "wait 3000", "tap 630 296", "wait 5000",
            "tap 640 306", "wait 1500", "tap 860 306", "wait 3000", "tap 640 306", "wait 1500", "tap 860 306", "wait 3000",
            "tap 640 458", "wait 6000",
        };

        static string RunWithDevice(AppSession app, params string[] job)
        {
            return app.Run(AddSamsungTv.Concat(job).Concat(new[] { "screen" }).ToArray());
        }

        static string LastScreen(string output)
        {
            return output.Substring(output.LastIndexOf("> screen", StringComparison.Ordinal));
        }

        // The companion's IR log lines: time, call, blaster, codeset, key (the code test sends T0054 keys 1 and 33).
        static List<string[]> Sends(AppSession app)
        {
            return app.IrLog.Split('\n').Where(l => l.Contains("\t")).Select(l => l.TrimEnd('\r').Split('\t')).ToList();
        }

        // A send of the key in the codeset (by default the Samsung TV's), among the log's lines after the first `after`.
        static bool Sent(AppSession app, string call, int key, string codeset = "T0054", int after = 0)
        {
            return Sends(app).Skip(after).Any(f => f[1] == call && f[2] == "blaster=LOCALIR" && f[3] == "codeset=" + codeset && f[4] == "key=" + key);
        }

        static XElement SamsungTv(AppSession app)
        {
            var config = XDocument.Load(Path.Combine(app.DataDirectory, "files", "Config", "NevoConfig.xml"));
            return config.Descendants("Device").Single(d => (string)d.Element("Label") == "Samsung TV");
        }

        static string SavedPick(AppSession app, string cid)
        {
            XElement button = SamsungTv(app).Element("Pages").Descendants("Button").Single(b => (string)b.Element("CId") == cid);
            return (string)button.Descendants("Pick").First();
        }

        [Fact]
        public void KeysTappedAndHeldReachTheIrLog()
        {
            using var app = new AppSession();
            // Guide, the jog button's OK, Volume up held 1.5 s.
            string screen = LastScreen(RunWithDevice(app, "tap 351 582", "wait 1000", "tap 617 582", "wait 1000", "longpress 170 520", "wait 1000"));
            Assert.Contains("ControlPanelButton [255,552 192x60] \"Guide\"", screen);
            Assert.True(Sent(app, "SendIR", 34) && Sent(app, "SendIR", 42) && Sent(app, "SendIR", 6), app.IrLog);
            List<string[]> sends = Sends(app);
            int held = sends.FindIndex(f => f[1] == "SendIR" && f[4] == "key=6");
            Assert.Equal("StopIR", sends[held + 1][1]);
            Func<string[], DateTime> time = f => DateTime.ParseExact(f[0], "yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
            Assert.True(time(sends[held + 1]) - time(sends[held]) >= TimeSpan.FromSeconds(1), "the held key stops when released");
        }

        // Menu, Add device, Audio receiver, Yamaha, Power, Volume Up, Mute and Home worked, Finish.
        static readonly string[] AddYamahaReceiver =
        {
            "tap 1160 30", "wait 1000", "tap 1050 104", "wait 2000", "tap 630 525", "wait 3000", "tap 630 349", "wait 5000",
            "tap 640 306", "wait 1500", "tap 860 306", "wait 3000", "tap 640 306", "wait 1500", "tap 860 306", "wait 3000",
            "tap 640 306", "wait 1500", "tap 860 306", "wait 3000", "tap 640 306", "wait 1500", "tap 860 306", "wait 3000",
            "tap 640 458", "wait 6000",
        };

        // Menu, Volume lock (opens the drawer).
        static readonly string[] VolumeDrawer = { "tap 1160 30", "wait 1000", "tap 1050 153", "wait 1500" };

        [Fact]
        public void TopRowKeyOfThePageSendsFromTheMainView()
        {
            using var app = new AppSession();
            // Exit, in the page's top row just below the device list.
            string screen = LastScreen(RunWithDevice(app, "tap 882 454", "wait 1000"));
            Assert.Contains("ControlPanelButton [786,424 192x60] \"Exit\"", screen);
            Assert.True(Sent(app, "SendIR", 36), app.IrLog);
        }

        [Fact]
        public void VolumeLockIsSavedAndTheDialAndMuteSendToIt()
        {
            using var app = new AppSession();
            // The receiver's row (not the room's first TV), the dial's upper half, Mute; Home, then a new start and the dial.
            string screen = LastScreen(app.Run(AddSamsungTv.Concat(AddYamahaReceiver).Concat(VolumeDrawer).Concat(new[] {
                "tap 1251 550", "wait 1000", "tap 1072 470", "wait 1000", "tap 1072 748", "wait 1000", "screen", "home", "wait 1000" }).ToArray()));
            Assert.Contains("VolumeDrawerLandscapeView [984,360", screen);
            Assert.True(Sent(app, "SendIR", 6, "R1058") && Sent(app, "SendIR", 8, "R1058"), app.IrLog);
            int before = Sends(app).Count;
            app.Run(new[] { "wait 6000" }.Concat(VolumeDrawer).Concat(new[] { "tap 1072 470", "wait 1000" }).ToArray());
            Assert.True(Sent(app, "SendIR", 6, "R1058", before), app.IrLog);
            var config = XDocument.Load(Path.Combine(app.DataDirectory, "files", "Config", "NevoConfig.xml"));
            XElement receiver = config.Descendants("Device").Single(d => (string)d.Element("CodeSet") == "R1058");
            Assert.Equal((string)receiver.Element("RN"), (string)config.Descendants("Room").Single(r => (string)r.Element("Label") == "Living Room").Element("VLRN"));
        }

        [Fact]
        public void PowerAndInputPopupSendsDiscreteKeys()
        {
            using var app = new AppSession();
            // The device list's power and input button, the power options, On; the input options, HDMI 1.
            string output = RunWithDevice(app, "tap 92 169", "wait 2000", "tap 837 413", "wait 1500", "tap 832 483", "wait 1500",
                "tap 978 413", "wait 500", "tap 978 413", "wait 1500", "screen", "tap 849 495", "wait 1500");
            Assert.Contains("DiscreetPowerButtonOptions", output);
            Assert.Contains("Toggle [749,474 200x43] \"HDMI 1\"", output);   // the input list opens by its drop-down button
            Assert.True(Sent(app, "SendIR", 2), app.IrLog);
            Assert.True(Sent(app, "SendIRMacro", 63), app.IrLog);
        }

        [Fact]
        public void RenamedInputIsSaved()
        {
            using var app = new AppSession();
            // Input options, hold HDMI 1 and slide onto Edit, the new name, OK (the first tap closes the keyboard).
            string screen = LastScreen(RunWithDevice(app, "tap 92 169", "wait 2000", "tap 978 413", "wait 1500",
                "drag 849 495 830 400 1500", "wait 1500", "tap 679 298", "wait 500", "del 12", "text Roof aerial", "wait 500",
                "tap 770 550", "wait 500", "tap 770 550", "wait 2000"));
            Assert.Contains("\"Roof aerial\"", screen);
            XElement input = SamsungTv(app).Descendants("PowerInputDescriptor").Single(p => (string)p.Element("KeyID") == "63");
            Assert.Equal("Roof aerial", (string)input.Element("Label"));
        }

        [Fact]
        public void KeyFunctionChangedOnTheRemotePageIsSaved()
        {
            using var app = new AppSession();
            // Menu, Edit remote, hold Guide and slide onto its function bubble, search Sleep, pick it, Finish, tap the key.
            string screen = LastScreen(RunWithDevice(app, "tap 1160 30", "wait 1000", "tap 1050 300", "wait 2000",
                "drag 351 582 351 512 1500", "wait 2000", "tap 637 250", "wait 300", "text Sleep", "wait 1000",
                "tap 637 331", "wait 500", "tap 637 331", "wait 1500", "tap 1256 24", "wait 2000", "tap 351 582", "wait 1000"));
            Assert.Contains("ControlPanelButton [255,552 192x60] \"Sleep\"", screen);
            Assert.Equal("SLP", SavedPick(app, "guide"));
            Assert.True(Sent(app, "SendIR", 47), app.IrLog);
        }

        [Fact]
        public void NavigationKeyGivenANewFunctionSendsItAfterARestart()
        {
            using var app = new AppSession();
            // Menu, Edit remote, hold the jog and slide onto its function bubble, open the Up drop-down,
            // Channel Up, OK, Finish; the next start, the jog's up.
            string output = RunWithDevice(app, "tap 1160 30", "wait 1000", "tap 1050 300", "wait 2000",
                "drag 617 582 617 422 1500", "wait 2000", "tap 640 332", "wait 1500", "screen",
                "tap 600 427", "wait 1000", "tap 823 575", "wait 1500", "tap 1256 24", "wait 2000");
            Assert.Matches(@"DropDownButton \[568,323 143x18\]\r?\n\s+Proxy \[[^\]]*\] ""Up""", output);
            Assert.Contains("\n  ListPopup [", output);
            Assert.Equal("CH+", SavedPick(app, "nav"));
            app.Run("wait 6000", "tap 617 492", "wait 1000");
            Assert.Equal("key=4", Sends(app).Last(f => f[1] == "SendIR")[4]);
        }

        [Fact]
        public void MiniRemoteEditKeysChangesAKeyOfItsPage()
        {
            using var app = new AppSession();
            // The mini remote's digits page, hold it and slide onto Edit keys, hold 7 onto its function
            // bubble, search Mute, pick it, Finish, tap the key.
            string output = RunWithDevice(app, "tap 65 395", "wait 2000", "drag 65 395 129 202 1500", "wait 2000", "screen",
                "drag 382 624 382 554 1500", "wait 2000", "tap 637 250", "wait 300", "text Mute", "wait 1000",
                "tap 637 331", "wait 500", "tap 637 331", "wait 1500", "tap 1256 24", "wait 2000", "tap 382 624", "wait 1000");
            Assert.Contains("\n  KeyEditOverlay [0,0 1280x800]", output);
            string screen = LastScreen(output);
            Assert.Contains("MiniRemote [16,264", screen);
            Assert.Contains("ControlPanelButton [286,594 192x60]\n", screen);   // Mute shows its icon, no label
            Assert.Equal("MUT", SavedPick(app, "d7"));
            Assert.True(Sent(app, "SendIR", 8), app.IrLog);
        }

        // Rules the jobs rest on, through the app's own classes in-process.

        [Fact]
        public void MacroKeysAreSentInOrder()
        {
            var device = new Device();
            device.CodeSet = "T0054";
            var sent = new List<int>();
            var done = new ManualResetEvent(false);
            NevoActionStatusEvent handler = (status, action) =>
            {
                if (status == NevoActionStatus.SendIR && action.SourceDevice == device)
                {
                    lock (sent)
                    {
                        sent.Add(action.KeyId);
                        if (sent.Count == 4) done.Set();
                    }
                }
            };
            NevoActionManager.Singleton.Start();
            NevoActionManager.Singleton.NevoActionStatusEvent += handler;
            try
            {
                NevoActionManager.Singleton.AddActions(new[] { 13, 10, 17, 42 }.Select(k => NevoAction.CreateSendIRAction(device, k, true)).ToList());
                Assert.True(done.WaitOne(10000));
                Assert.Equal(new[] { 13, 10, 17, 42 }, sent);
            }
            finally
            {
                NevoActionManager.Singleton.NevoActionStatusEvent -= handler;
            }
        }

        [Fact]
        public void FiveKeysTheBridgeCannotSendRaiseTheBridgeErrorAndTheNextKeySentClearsIt()
        {
            // The companion bound as the app binds it (CompanionTests' start; once per process).
            RuntimeHelpers.RunClassConstructor(typeof(CompanionTests).TypeHandle);
            FENTETRO.Nevo.NevoSmart app = FENTETRO.Nevo.NevoSmart.Instance ?? new FENTETRO.Nevo.NevoSmart(Templates.CreateDefaultConfiguration());
            var raised = new List<bool>();
            com.fentetro.nevo.render.BoolDelegate handler = error => { lock (raised) raised.Add(error); };
            var tv = new Device();
            tv.CodeSet = "T0054";
            Action press = () =>
            {
                NevoActionManager.Singleton.SendIR(tv, 34);
                Thread.Sleep(100);
                NevoActionManager.Singleton.StopIR(tv);
                Thread.Sleep(400);
            };
            Func<Func<bool>, bool> within10s = done => SpinWait.SpinUntil(() => { lock (raised) return done(); }, 10000);
            NevoActionManager.Singleton.Start();
            app.IRBridgeErrorStatusEvent += handler;
            try
            {
                // The room's Wi-Fi bridge (codes.txt: 127.0.0.2:4000), not on the network.
                Assert.True(BlasterManager.Singleton.SelectBlaster("00:e0:4c:81:96:3a", true));
                BlasterManager.Singleton.DownloadCodeset("T0054");
                if (app.HasIRBridgeError)
                {
                    app.HasIRBridgeError = false;
                }
                for (int i = 0; i < 4; i++)
                {
                    press();
                }
                Thread.Sleep(1000);
                lock (raised) Assert.DoesNotContain(true, raised);
                press();
                Assert.True(within10s(() => raised.Contains(true)), "the fifth failed key raises the bridge error");
                Assert.True(app.HasIRBridgeError);

                // The bridge back on the network: the next key that goes out clears the error.
                using (var bridge = new IrBridge("127.0.0.2", 0, 4000, irLogFile: Path.GetTempFileName()))
                {
                    bridge.Start();
                    press();
                    Assert.True(within10s(() => raised.Last() == false), "a key sent clears the bridge error");
                    File.Delete(bridge.IRLogFile);
                }
            }
            finally
            {
                app.IRBridgeErrorStatusEvent -= handler;
                BlasterManager.Singleton.SelectBlaster("LOCALIR", true);
            }
        }

        [Fact]
        public void VolumeFollowsTheLockDeviceOrTheFirstTv()
        {
            Configuration config = Templates.CreateDefaultConfiguration();
            Room room = config.AllRooms[0];
            Device receiver = config.NewDevice(room, config.DefaultUser);
            receiver.CodeSet = "R1058";
            Device tv = config.NewDevice(room, config.DefaultUser);
            tv.CodeSet = "T0054";

            Assert.Same(tv, room.VolumeLockDevice);      // nothing chosen: the first TV with codes
            room.VolumeLockDevice = receiver;
            Assert.Same(receiver, room.VolumeLockDevice);
            var stream = new MemoryStream();
            Assert.True(config.Save(stream));
            stream.Position = 0;
            Room loaded = Configuration.Load(stream).AllRooms[0];
            Assert.Equal("R1058", loaded.VolumeLockDevice.CodeSet);
            loaded.VolumeLockDevice = null;                  // "Active device": no lock device
            Assert.Null(loaded.VolumeLockDevice);
        }

        [Fact]
        public void DiscretePowerAndInputKeysAreTheOnesTheCodesetHas()
        {
            Configuration config = Templates.CreateDefaultConfiguration();
            Configuration before = MasterControl.Instance.Configuration;
            try
            {
                MasterControl.Instance.Configuration = config;
                config.NewBlasterBinary(BlasterVariant.Portal, "T0054", Enumerable.Range(1, 60).Concat(Enumerable.Range(62, 5)).ToArray());
                Assert.Equal(new[] { 62, 63, 64, 65, 66 }, MasterControl.Instance.ValidKeys("T0054", KeyType.FUNCTION, BlasterVariant.Portal));
                Assert.Equal(2, MasterControl.Instance.ValidKey("T0054", KeyType.POWER_ON, BlasterVariant.Portal));
                Assert.Equal(3, MasterControl.Instance.ValidKey("T0054", KeyType.POWER_OFF, BlasterVariant.Portal));
                Assert.Equal(22, MasterControl.Instance.ValidKey("T0054", KeyType.INPUT, BlasterVariant.Portal));
            }
            finally
            {
                MasterControl.Instance.Configuration = before;
            }
        }

        [Fact]
        public void SavedPagesComeBackWithTheirDevice()
        {
            Configuration config = Templates.CreateDefaultConfiguration();
            Device device = config.NewDevice(config.AllRooms[0], config.DefaultUser);
            Page page = new Page();
            var key = new FENTETRO.Nevo.Config.Button { CId = "guide", Label = "Sleep" };
            page.Buttons = new[] { key };
            device.Pages = new[] { page };
            Assert.Same(device, key.ParentDevice);

            var stream = new MemoryStream();
            Assert.True(config.Save(stream));
            stream.Position = 0;
            Device loaded = Configuration.Load(stream).AllDevices.Single(d => d.RegistrationNumber == device.RegistrationNumber);
            Control control = loaded.Pages.SelectMany(p => p.Controls).Single(c => c.CId == "guide");
            Assert.Equal("Sleep", control.Label);
            Assert.Same(loaded, control.ParentDevice);
        }
    }
}
