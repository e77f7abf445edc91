/*
 * Drives the app end to end through AppSession scripts of tap, wait, wifi and screen commands,
 * then checks the printed output, the saved configuration and the IR logs for each accessory flow.
 * Scripts are built from the shared command arrays joined by Script. Screen cuts the output at
 * every "> screen" marker, so snapshot n is what the n-th screen command printed.
 * RunWithoutLocalIR points the companion at a filtered code file for one run only.
 * AccessoryRuleTests calls BlasterManager directly, with no app session.
 */
using System.IO;
using System.Linq;
using FENTETRO.Nevo.Config;
using FENTETRO.Services;
using FENTETRO.Services.Managers;
using Xunit;

namespace NevoSmart.Tests
{
    // IR accessories from the start: the accessory wizard, Wi-Fi bridges, the Portal (pairing, battery,
    // firmware, keys), the bridge warning, demo mode and the UCE set-top box.
    public class AccessoryTests
    {
        // Welcome screen Start, then Skip tour: the tour ends on the tablet's own IR emitter, or, on a
        // tablet without one, in the IR-accessory wizard.
        static readonly string[] FirstStart = { "wait 6000", "tap 1139 764", "wait 1500", "tap 1204 30", "wait 3000" };
        /// <summary>
        /// Each constant is one command string named for the control it hits. Script wraps a single
        /// string into a one-element array, so these mix freely with the command arrays.
        /// </summary>
        const string Menu = "tap 1165 30", FindBridges = "tap 1050 250", CloseWizard = "tap 1222 30";
        const string WizardBridge = "tap 465 318", WizardPortal = "tap 815 318", WizardDemo = "tap 640 558";
        const string BridgesOk = "tap 640 560", MessageOk = "tap 640 480", BuiltInIR = "tap 700 340";
        // Menu, Find IR bridges (the wizard), an accessory, then the built-in IR blaster unticked in the dialog.
        static readonly string[] PairPortal = { Menu, "wait 1000", FindBridges, "wait 1500", WizardPortal, "wait 3000", BuiltInIR, "wait 500", BridgesOk, "wait 2000" };
        /// <summary>
        /// The waits after each tap give the next page time to appear before the following tap
        /// lands. The sequence stops before the power-key questions, which PowerYesFourTimesFinish
        /// answers.
        /// </summary>
        static readonly string[] AddSamsungTV =
        {
            Menu, "wait 1500", "tap 1050 104", "wait 2500", "tap 630 212", "wait 3000", "tap 630 296", "wait 4000",
        };
        /// <summary>
        /// Repeat yields the same four-command array four times. SelectMany flattens them into 16
        /// commands, and Concat appends one more tap and wait, for 18 in all.
        /// </summary>
        static readonly string[] PowerYesFourTimesFinish = Enumerable.Repeat(new[] { "tap 640 306", "wait 1500", "tap 860 306", "wait 2500" }, 4)
            .SelectMany(s => s).Concat(new[] { "tap 640 458", "wait 3000" }).ToArray();

        /// <summary>
        /// Each string[] part is spliced in as it stands, in order. Any other part is cast to
        /// string, so passing a value of another type throws InvalidCastException.
        /// </summary>
        static string[] Script(params object[] parts)
        {
            return parts.SelectMany(p => p as string[] ?? new[] { (string)p }).ToArray();
        }

        /// <summary>
        /// The text before the first marker lands at index 0, so index n runs from the n-th screen
        /// command to the next. An n past the last marker throws IndexOutOfRangeException.
        /// </summary>
        static string Screen(string output, int n)
        {
            string[] screens = output.Split(new[] { "> screen" }, System.StringSplitOptions.None);
            return screens[n];
        }

        /// <summary>
        /// Runs the app on a tablet without its own IR emitter: the companion's code file without
        /// its local blaster (NEVO_COMPANION_CODES).
        /// </summary>
        static string RunWithoutLocalIR(AppSession app, params string[] commands)
        {
            // Copies the codes.txt from the test output directory into the session's data
            // directory. Every line containing "|local|" is dropped, so the companion started for
            // this run finds no local blaster entry.
            string codes = Path.Combine(app.DataDirectory, "codes-no-local-ir.txt");
            File.WriteAllLines(codes, File.ReadAllLines(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "codes.txt")).Where(l => !l.Contains("|local|")));
            // The environment variable is process-wide. It is set only around app.Run and cleared
            // in finally even when the run throws, so a later plain Run in the same session loads
            // the default code file again.
            System.Environment.SetEnvironmentVariable("NEVO_COMPANION_CODES", codes);
            try
            {
                return app.Run(commands);
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("NEVO_COMPANION_CODES", null);
            }
        }

        /// <summary>
        /// Returns the saved configuration as raw text, so the asserts match XML fragments, not
        /// parsed values.
        /// </summary>
        static string Config(AppSession app)
        {
            return File.ReadAllText(Path.Combine(app.DataDirectory, "files", "Config", "NevoConfig.xml"));
        }

        [Fact]
        public void WizardAfterTheTourAssignsTheChosenBridgeToTheRoomAndItsKeysReachTheBridge()
        {
            // Each test owns a fresh session, and `using` disposes it when the test ends.
            using var app = new AppSession();
            // Then a Samsung TV added in the room (its test keys go out through the bridge) and its Guide key tapped.
            string output = RunWithoutLocalIR(app, Script(FirstStart, "screen", WizardBridge, "wait 3000", "screen", BridgesOk, "wait 3000", "screen",
                AddSamsungTV, PowerYesFourTimesFinish, "wait 3000", "tap 351 582", "wait 1000"));
            // Snapshot 1 follows FirstStart, snapshot 2 follows WizardBridge and snapshot 3
            // follows BridgesOk.
            Assert.Contains("\"Select your IR accessory\"", Screen(output, 1));
            Assert.Contains("\"Nevo IR Bridge 00:e0:4c:81:96:3a\"", Screen(output, 2));
            // The third snapshot is taken after BridgesOk, so the found-bridges dialog must
            // already have closed.
            Assert.DoesNotContain("IrBridgesFoundDialog", Screen(output, 3));
            string config = Config(app);
            // Takes a 700-character window starting 300 characters before the bridge's Name
            // element, so the next asserts only look at the XML around that blaster. If the name
            // is absent, IndexOf gives -1 and Substring throws on the negative start.
            string blaster = config.Substring(config.IndexOf("<Name>Nevo IR Bridge</Name>") - 300, 700);
            // Both fragments are matched as plain text inside the window, so they must sit near
            // the bridge's name but may belong to any element there.
            Assert.Contains("<int>3</int>", blaster);
            Assert.Contains("<Blaster>Hashi</Blaster>", blaster);
            // The companion sent the key to the bridge, which sent it with the codeset downloaded to it.
            Assert.Contains("\tSendIR\tblaster=00:e0:4c:81:96:3a\tcodeset=T0054\tkey=34\tduration=0\tresult=0", app.IrLog);
            // A regex is used because the bridge records a varying duration, while the companion's
            // line above is matched exactly with duration 0.
            Assert.Matches("\tSendKey\tblaster=00:e0:4c:81:96:3a\tcodeset=T0054\tkey=34\tduration=\\d+\tresult=0", app.BridgeIrLog);
        }

        [Fact]
        public void BridgeScanAsksForWiFiThenListsTheBridge()
        {
            using var app = new AppSession();
            // Wi-Fi is switched off before the first scan and on before the second, so snapshot 1
            // holds the Wi-Fi prompt and snapshot 2 the bridge list. The tap in between is checked
            // only through the settings intent it logs.
            string output = app.Run(Script(FirstStart, "wifi off", Menu, "wait 1000", FindBridges, "wait 1500", WizardBridge,
                "wait 2000", "screen", "tap 640 455", "wait 1000", "wifi on", Menu, "wait 1000", FindBridges, "wait 1500", WizardBridge, "wait 3000", "screen"));
            Assert.Contains("\"Wi-Fi is off. Turn on Wi-Fi to find IR bridges on your network.\"", Screen(output, 1));
            Assert.Contains("[intent] start activity android.settings.WIFI_SETTINGS", output);
            Assert.Contains("IrBridgesFoundDialog", Screen(output, 2));
            Assert.Contains("\"Nevo IR Bridge 00:e0:4c:81:96:3a\"", Screen(output, 2));
            Assert.Contains("\"Use the built-in IR blaster\"", Screen(output, 2));
        }

        [Fact]
        public void PairedPortalIsConnectedAndWarnsOfItsLowBattery()
        {
            using var app = new AppSession();
            // Snapshot 1 is taken while the accessory dialog is open, before BuiltInIR. Snapshot 2
            // is taken after BridgesOk, once pairing has finished.
            string output = app.Run(Script(FirstStart, Menu, "wait 1000", FindBridges, "wait 1500", WizardPortal, "wait 3000", "screen", BuiltInIR, "wait 500", BridgesOk, "wait 2000", "screen"));
            Assert.Contains("\"Portal 5c:31:3e:00:12:7f\"", Screen(output, 1));
            Assert.Contains("\"Portal connected\"", Screen(output, 2));
            Assert.Contains("\"The battery of the Portal is low. Please charge it soon.\"", Screen(output, 2));
            Assert.Contains("<Blaster>Portal</Blaster>", Config(app));
        }

        [Fact]
        public void PlacingThePortalUpdatesItsFirmwareOnce()
        {
            using var app = new AppSession();
            // This sequence runs twice: after the first pairing, and again after pairing from the
            // wizard a second time. The second pass must show no searching dialog.
            string[] placePortal = { MessageOk, "wait 1000", "tap 640 630", "wait 1500", "tap 640 655" };
            // Snapshots 1 and 2 are 3 s apart, catching the update in progress and then its
            // completion. Snapshot 3 follows the second placement.
            string output = app.Run(Script(FirstStart, PairPortal, placePortal, "wait 1000", "screen", "wait 3000", "screen",
                MessageOk, "wait 1000", Menu, "wait 1000", FindBridges, "wait 1500", WizardPortal, "wait 3000", BridgesOk, "wait 2000", placePortal, "wait 3500", "screen"));
            Assert.Contains("\"Updating the Portal software. Please wait and keep the Portal close to the tablet.\"", Screen(output, 1));
            Assert.Contains("\"The Portal software was updated.\"", Screen(output, 2));
            // The whole X12.enc asset went once, at release 5; at release 6 the Portal is up to date.
            long size = new FileInfo(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "FENTETRO.Nevo", "Assets", "X12.enc")).Length;
            // Assert.Single fails if an update line was logged more than once across both
            // placements. That is the "once" in the test name, and the size check ties the
            // transfer to the whole asset.
            string update = Assert.Single(app.IrLog.Split('\n'), l => l.Contains("\tOTAUpdate\t"));
            Assert.Contains("\tblaster=5c:31:3e:00:12:7f\tbytes=" + size + "\trelease=5->6\tresult=0", update);
            Assert.DoesNotContain("SearchingDialog", Screen(output, 3));
        }

        [Fact]
        public void PortalKeysEditedInTheDialogAreKeptByThePortal()
        {
            using var app = new AppSession();
            // The first run pairs the accessory and closes the wizard. The second Run in the same
            // session starts with a plain wait instead of FirstStart, because the first-run state
            // is already saved in the data directory.
            app.Run(Script(FirstStart, PairPortal, MessageOk, "wait 1000", CloseWizard, "wait 2000"));
            string output = app.Run(Script("wait 6000", AddSamsungTV, PowerYesFourTimesFinish, Menu, "wait 1000", "tap 1050 349", "wait 3000", "tap 505 430", "wait 1500", "screen",
                "tap 790 301", "wait 800", "tap 906 232", "wait 2000"));
            Assert.Contains("\"Select the device for the Channel keys\"", Screen(output, 1));
            Assert.Contains("\"Samsung TV\"", Screen(output, 1));
            // The empty volume, transport and toggles fields show that only the channel keys were
            // assigned, to the codeset of the added TV.
            Assert.Contains("\tSetupTopKeyDevices\tblaster=5c:31:3e:00:12:7f\tvolume=\tchannel=T0054\ttransport=\ttoggles=", app.IrLog);
        }

        [Fact]
        public void UnansweredBlasterShowsTheBridgeWarningAndItsTab()
        {
            using var app = new AppSession();
            // A first run without local IR closes the wizard, leaving no blaster that answers.
            RunWithoutLocalIR(app, Script(FirstStart, CloseWizard, "wait 2000"));
            // Snapshot 1 comes before the device is added, snapshot 2 after it, and snapshot 3
            // after the two taps that dismiss the warning.
            string output = RunWithoutLocalIR(app, Script("wait 6000", "screen", AddSamsungTV, "screen", "tap 529 458", "wait 500", "tap 640 530", "wait 1500", "screen"));
            Assert.Contains("TabItem [860,0 200x60] hidden", Screen(output, 1));
            Assert.Contains("IRBridgeWarningDialog", Screen(output, 2));
            Assert.Contains("does not respond. Check that it is plugged in", Screen(output, 2));
            Assert.DoesNotContain("IRBridgeWarningDialog", Screen(output, 3));
            // Carriage returns are removed so that the newline right after the bounds matches.
            // That tells the visible tab apart from the same line ending in " hidden".
            Assert.Contains("TabItem [860,0 200x60]\n", Screen(output, 3).Replace("\r", ""));
        }

        [Fact]
        public void DemoChosenInTheWizardShowsTheDemoTabWhichScansForBridges()
        {
            using var app = new AppSession();
            string output = RunWithoutLocalIR(app, Script(FirstStart, WizardDemo, "wait 2000", "screen", "tap 1020 30", "wait 3000", "screen"));
            // As with the bridge tab above, the bounds followed directly by a newline mean the
            // demo tab is visible.
            Assert.Contains("TabItem [980,0 80x60]\n", Screen(output, 1).Replace("\r", ""));
            Assert.Contains("IrBridgesFoundDialog", Screen(output, 2));
            string settings = File.ReadAllText(Path.Combine(app.DataDirectory, "files", "Config", "AppSettings.xml"));
            // The \s* gaps let the Key, Type and Value elements sit on separate, indented lines.
            Assert.Matches("<Key>Demo</Key>\\s*<Type>Boolean</Type>\\s*<Value>T</Value>", settings);

            // With the tablet's own IR emitter demo mode stays off.
            string local = app.Run(Menu, "wait 1000", FindBridges, "wait 1500", WizardDemo, "wait 2000", "screen");
            Assert.Contains("TabItem [980,0 80x60] hidden", local);
        }

        [Fact]
        public void SetTopBoxActivitiesComeInAsARoomAndSwitchTheBox()
        {
            // The session is started with the --uce argument, and the set-top box flows below
            // depend on it.
            using var app = new AppSession("--uce");
            // The first check of the box comes 15 s after the start (later starts check at once).
            string output = app.Run(Script(FirstStart, "wait 12000", "tap 115 30", "wait 1000", "screen", "tap 150 129", "wait 3000", "screen", "tap 440 129", "wait 2000"));
            Assert.Contains("\"Set-top box activities\"", Screen(output, 1));
            string room = Screen(output, 2);
            // Each activity must appear as a quoted label in the room's snapshot.
            foreach (string activity in new[] { "Watch TV", "Watch a Movie", "Recordings", "Play a Game", "Listen to Music" })
                Assert.Contains("\"" + activity + "\"", room);
            Assert.DoesNotContain("IRBridgeWarningDialog", room);
            string config = Config(app);
            Assert.Contains("<Name>UCEActivities</Name>", config);
            Assert.Contains("<UCEId>Movie</UCEId>", config);
            // The box now plays the movie activity: the next start's UCE room has it as its device.
            string next = app.Run("wait 8000", "tap 115 30", "wait 1000", "tap 150 129", "wait 3000", "screen");
            // Requires an image line with 160x32 bounds directly after the movie label, accepting
            // either line ending.
            Assert.Matches("\"Watch a Movie\"\\r?\\n\\s*Image \\[\\d+,\\d+ 160x32\\]\\r?\\n", next);
        }
    }

    // The rules the bridge jobs rest on, through the app's own classes.
    public class AccessoryRuleTests
    {
        [Fact]
        public void BridgeAtTheTabletsOwnAddressIsRefused()
        {
            // The singleton is shared by the whole test process, so the blaster added below is
            // removed again in finally.
            BlasterManager manager = BlasterManager.Singleton;
            // Two cases are refused: the tablet's own address, and an empty address.
            Assert.False(manager.AddIPBlaster("00:e0:4c:81:96:01", NevoWiFiManager.GetLocalAddress(), BlasterVariant.Hashi, true));
            Assert.False(manager.AddIPBlaster("00:e0:4c:81:96:02", string.Empty, BlasterVariant.Hashi, true));
            try
            {
                // A loopback address other than the tablet's own is accepted, and the added
                // blaster becomes the current one.
                Assert.True(manager.AddIPBlaster("00:e0:4c:81:96:03", "127.0.0.2", BlasterVariant.Hashi, true));
                Assert.Equal("00:e0:4c:81:96:03", manager.CurrentBlasterName);
            }
            finally
            {
                manager.RemoveIPBlaster("00:e0:4c:81:96:03");
            }
        }
    }
}
