using System.IO;
using System.Linq;
using FENTETRO.Nevo.Config;
using Xunit;

namespace NevoSmart.Tests
{
    // The device jobs as a user does them from the start: add (with the room's device limit), the
    // "no code worked" and missing-brand mails, replace codes, edit label and look, delete, select.
    public class DeviceTests
    {
        // First start: welcome screen Start, then "Skip tour".
        static readonly string[] FirstStart = { "wait 6000", "tap 1139 764", "wait 1500", "tap 1204 30", "wait 3000" };
        // Main menu "Add device", type TV.
        static readonly string[] AddTv = { "tap 1165 30", "wait 1000", "tap 1000 104", "wait 2500", "tap 630 213", "wait 3000" };
        // Brand Samsung (smart test with its setup map): Power and Menu work, then Finish.
        static readonly string[] AddSamsungTv = AddTv.Concat(new[] { "tap 630 297", "wait 4000" })
            .Concat(Answer(true, 2)).Concat(new[] { "tap 640 458", "wait 3000" }).ToArray();

        // Tap the tested key, then Yes or No, n times.
        static string[] Answer(bool works, int n)
        {
            return Enumerable.Repeat(new[] { "tap 640 306", "wait 1000", works ? "tap 860 306" : "tap 420 306", "wait 2500" }, n).SelectMany(s => s).ToArray();
        }

        // Long press on the new device (fifth in the list), then slide onto a bubble of its menu.
        static string[] DeviceMenu(int x, int y)
        {
            return new[] { "drag 1040 400 " + x + " " + y + " 1500", "wait 2000" };
        }

        static string[] Script(params string[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        static string Config(AppSession app)
        {
            return File.ReadAllText(Path.Combine(app.DataDirectory, "files", "Config", "NevoConfig.xml"));
        }

        static string LastScreen(string output)
        {
            return output.Substring(output.LastIndexOf("> screen"));
        }

        [Fact]
        public void AddedDeviceIsInTheConfigurationAndOnTheBlasterUpToTheRoomLimit()
        {
            using var app = new AppSession();
            string screen = LastScreen(app.Run(Script(FirstStart, AddSamsungTv, new[] { "screen" })));
            Assert.Contains("\"Samsung TV\"", screen);
            Assert.Contains("ControlPanelButton", screen);
            Assert.Contains("<Label>Samsung TV</Label>", Config(app));
            Assert.Contains("<CodeSet>T0054</CodeSet>", Config(app));
            Assert.Contains("Download\tblaster=LOCALIR\tcodeset=T0054\tkey=0\tduration=0\tresult=0", app.IrLog);
            Assert.Contains("SendIR\tblaster=LOCALIR\tcodeset=T0054\tkey=1", app.IrLog);

            // A room full up to ConfigConstants.MaxRoomDeviceCount: "Add device" only warns.
            string file = Path.Combine(app.DataDirectory, "files", "Config", "NevoConfig.xml");
            Configuration config;
            using (var stream = File.OpenRead(file))
                config = Configuration.Load(stream);
            Room room = config.AllRooms[0];
            while (room.Devices.Length < 16)
                config.NewDevice(room, config.DefaultUser).Label = "Spare " + room.Devices.Length;
            using (var stream = File.Create(file))
                Assert.True(config.Save(stream));

            string full = LastScreen(app.Run("wait 6000", "tap 1165 30", "wait 1000", "tap 1000 104", "wait 2000", "screen"));
            Assert.Contains("A room can hold up to 16 devices.", full);
            Assert.Contains("SetupWizardHorizontalView [0,0 1280x800] hidden", full);
        }

        [Fact]
        public void NoCodeWorkedAndMissingBrandSendTheirMails()
        {
            using var app = new AppSession();
            // LG: both codes fail, the model search finds the same two, they fail too: "None of the codes worked", OK.
            string[] noCode = Script(new[] { "tap 630 193", "wait 4000" }, Answer(false, 2),
                new[] { "tap 540 404", "wait 500", "text 55LA6200", "wait 500", "tap 752 458", "wait 500", "tap 752 458", "wait 4000" },
                Answer(false, 2), new[] { "tap 753 434", "wait 3000" });
            // Other brands, search "Hisense": "My brand is not listed" (the first time back to the type list, TV again).
            string[] notListed = { "tap 630 557", "wait 3000", "tap 640 184", "wait 300", "text Hisense", "wait 500", "tap 270 251", "wait 500", "tap 270 251", "wait 2500" };
            string output = app.Run(Script(FirstStart, AddTv, noCode, AddTv, notListed, new[] { "tap 630 213", "wait 3000" }, notListed));

            string[] mails = output.Split(new[] { "[intent]" }, System.StringSplitOptions.None).Skip(1).ToArray();
            Assert.Equal(2, mails.Length);
            Assert.Contains("android.intent.action.SEND", mails[0]);
            Assert.Contains("Brand: LG\nModel: 55LA6200", mails[0]);
            Assert.Contains("Brand: Hisense", mails[1]);
            Assert.Contains("My brand is not listed: Hisense", mails[1]);
        }

        [Fact]
        public void ReplacedCodesAreInTheConfigurationAndOnTheBlaster()
        {
            using var app = new AppSession();
            // "Replace", TV, LG (no setup map: the basic test), four keys work.
            app.Run(Script(FirstStart, AddSamsungTv, DeviceMenu(1000, 320), new[] { "tap 630 213", "wait 3000", "tap 630 193", "wait 4000" },
                Answer(true, 4), new[] { "tap 640 458", "wait 3000" }));
            string config = Config(app);
            Assert.Contains("<Label>Samsung TV</Label>", config);
            Assert.Contains("<Brand>LG</Brand>", config);
            Assert.Contains("<CodeSet>T0178</CodeSet>", config);
            Assert.Contains("Download\tblaster=LOCALIR\tcodeset=T0178\tkey=0\tduration=0\tresult=0", app.IrLog);
            Assert.Contains("SendIR\tblaster=LOCALIR\tcodeset=T0178\tkey=33", app.IrLog);
        }

        [Fact]
        public void EditedLabelIconAndLookAreSaved()
        {
            using var app = new AppSession();
            // "Edit": the second icon, label "Den TV", the look drawer: light remote, light keys, fourth shape.
            string output = app.Run(Script(FirstStart, AddSamsungTv, DeviceMenu(750, 320), new[] {
                "tap 640 240", "wait 1000", "tap 705 350", "wait 800", "tap 640 364", "wait 300", "del 12", "text Den TV", "wait 300", "tap 1000 700", "wait 300",
                "tap 49 105", "wait 1500", "tap 334 160", "wait 300", "tap 74 160", "wait 300", "tap 273 380", "wait 500", "tap 625 99", "wait 1000",
                "tap 640 458", "wait 2000", "screen" }));
            Assert.Contains("\"Den TV\"", LastScreen(output));
            string config = Config(app);
            string device = config.Substring(config.IndexOf("<Label>Den TV</Label>"));
            Assert.Contains("<Icon>tv2black</Icon>", device);
            Assert.Contains("<ButtonThemeID>White</ButtonThemeID>", device);
            Assert.Contains("<RemoteShapeID>RectangularSharpEdges</RemoteShapeID>", device);
            Assert.Contains("<RemoteThemeID>White</RemoteThemeID>", device);
        }

        [Fact]
        public void DeletedDeviceIsGoneAndItsCodesetRemovedFromTheBlaster()
        {
            using var app = new AppSession();
            // "Delete", then OK in "Delete the device Samsung TV?" (DeleteItemDialog, DeleteDeviceController).
            string output = app.Run(Script(FirstStart, AddSamsungTv, DeviceMenu(1190, 300), new[] { "screen", "tap 798 505", "wait 3000", "screen" }));
            Assert.Contains("\"Delete the device Samsung TV?\"", output);
            Assert.DoesNotContain("Samsung TV", LastScreen(output));
            Assert.DoesNotContain("Samsung TV", Config(app));
            Assert.Contains("RemoveCodeset\tblaster=LOCALIR\tcodeset=T0054\tkey=0\tduration=0\tresult=0", app.IrLog);
        }

        [Fact]
        public void SelectedDeviceShowsItsRemote()
        {
            using var app = new AppSession();
            // The ghosted set-top box (no codes: its set-up button), then the Samsung TV (its remote and drawer).
            string output = app.Run(Script(FirstStart, AddSamsungTv, new[] { "tap 440 400", "wait 2000", "screen", "tap 1040 400", "wait 2000", "screen" }));
            string ghosted = output.Substring(output.IndexOf("> screen"), output.LastIndexOf("> screen") - output.IndexOf("> screen"));
            Assert.Contains("\"Tap a key to control your Set-top box\"", ghosted);
            Assert.DoesNotContain("ControlPanelButton", ghosted);
            string samsung = LastScreen(output);
            Assert.Contains("ControlPanelButton [267,424 192x60] \"Menu\"", samsung);
            Assert.Contains("DeviceDrawerView [561,0 157x456]\n", samsung);
            Assert.DoesNotContain("SetupDeviceWizardOverlay [0,490 1280x588]\n", samsung);
        }
    }
}
