/*
 * Checks the app's general jobs in two ways. End-to-end scripts run through AppSession and their
 * output is cut into screen snapshots. In-process calls go straight to AppSettings, Configuration,
 * NevoSmartActivity and AudioHelper. Expected text is read from the app project found by
 * FindAppDirectory, so the asserts follow its strings, EULA and manifest. Shows inspects a
 * snapshot's drawable lines, while Setting and SavedConfiguration read what the app saved in the
 * session's data directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using com.fentetro.nevo.render;
using FENTETRO.Nevo;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Enums;
using FENTETRO.Nevo.Helpers;
using FENTETRO.Services;
using Xunit;

namespace NevoSmart.Tests
{
    // Terms of use, the tour's first-run result, about, feedback, update check, help, settings
    // and factory reset, from the start (the welcome screen and the tour themselves: StartTests).
    public class AppJobTests
    {
        /// <summary>
        /// Resolved once, in the static initializer. If no project directory is found, the type
        /// initializer throws and every test in the class fails with TypeInitializationException.
        /// </summary>
        static readonly string AppDir = FindAppDirectory();
        // First start: the welcome screen's Start, then "Skip tour".
        static readonly string[] FirstStart = { "wait 6000", "tap 1139 764", "wait 1500", "tap 1204 30", "wait 3000" };
        static readonly string[] About = { "tap 1165 30", "wait 1500", "tap 1050 349", "wait 1500" };
        static readonly string[] Settings = { "tap 1165 30", "wait 1500", "tap 1050 202", "wait 1500" };

        /// <summary>
        /// Walks up from the test output directory and returns the first ancestor's FENTETRO.Nevo
        /// folder that contains Resources. It throws when the file-system root is reached without a
        /// match.
        /// </summary>
        static string FindAppDirectory()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, "FENTETRO.Nevo", "Resources")))
                    return Path.Combine(dir.FullName, "FENTETRO.Nevo");
            throw new DirectoryNotFoundException("FENTETRO.Nevo");
        }

        /// <summary>
        /// Unlike Script in AccessoryTests, this one takes only arrays, so single commands must be
        /// wrapped in new[] { ... }.
        /// </summary>
        static string[] Script(params string[][] parts) => parts.SelectMany(p => p).ToArray();

        /// <summary>
        /// Index 0 holds the output from before the first screen command.
        /// </summary>
        static string[] Screens(string output) => output.Split(new[] { "> screen" }, StringSplitOptions.None);

        // A drawable of that type is on screen (listed, and not hidden).
        static bool Shows(string screen, string type) => Regex.IsMatch(screen, @"^\s*" + type + @" \[[^\]]*\]( ""|$)", RegexOptions.Multiline);

        /// <summary>
        /// Reloads strings.xml on every call. First throws InvalidOperationException if no string
        /// has that name.
        /// </summary>
        static string AppString(string name) => XDocument.Load(Path.Combine(AppDir, "Resources", "values", "strings.xml"))
            .Root.Elements("string").First(e => (string)e.Attribute("name") == name).Value;

        /// <summary>
        /// Returns the Value text of the first AppSettingItem whose Key equals key, such as "T" or
        /// "F" for booleans.
        /// </summary>
        static string Setting(AppSession app, string key) => XDocument.Load(Path.Combine(app.DataDirectory, "files", "Config", "AppSettings.xml"))
            .Descendants("AppSettingItem").First(e => (string)e.Element("Key") == key).Element("Value").Value;

        static string SavedConfiguration(AppSession app) => File.ReadAllText(Path.Combine(app.DataDirectory, "files", "Config", "NevoConfig.xml"));

        [Fact]
        public void TermsOfUseShowTheEulaFromTheWelcomeScreenAndFromAbout()
        {
            using var app = new AppSession();
            // Snapshot 1 shows the EULA opened from the welcome screen, snapshot 2 the welcome
            // screen after going back, and snapshot 3 the terms page reached from About.
            string[] screens = Screens(app.Run(Script(new[] { "wait 6000", "tap 640 778", "wait 1500", "screen", "tap 640 736", "wait 1500", "screen" },
                FirstStart, About, new[] { "tap 640 339", "wait 1500", "screen" })));
            // Drops a leading U+FEFF if one survives the read, so the quoted comparison starts at
            // the first real character.
            string eula = File.ReadLines(Path.Combine(AppDir, "Assets", "eula.txt")).First().TrimStart('\uFEFF');

            Assert.True(Shows(screens[1], "EULAView"));
            Assert.Contains("\"" + eula + "\"", screens[1]);
            Assert.True(Shows(screens[2], "FirstTimeLaunchScreen"));
            Assert.False(Shows(screens[2], "EULAView"));
            Assert.True(Shows(screens[3], "TermOfUsePage"));
            Assert.Contains("\"" + eula + "\"", screens[3]);
        }

        [Fact]
        public void TourOnTheFirstRunTakesTheLocalIrBlasterAndSavesAndAboutShowsItAgain()
        {
            using var app = new AppSession();
            // Snapshot 1 follows the first start. Snapshot 2 is the tour reopened from About, and
            // snapshot 3 follows skipping it.
            string[] screens = Screens(app.Run(Script(FirstStart, new[] { "screen" }, About,
                new[] { "tap 640 461", "wait 3000", "screen", "tap 1204 30", "wait 2000", "screen" })));

            Assert.False(Shows(screens[1], "WizardViewOverlay")); // no IR-accessory wizard: the companion has a local blaster
            Assert.Equal("F", Setting(app, "IsFirstTimeAppStart"));
            Assert.Contains("<Label>LOCALIR</Label>", SavedConfiguration(app));
            Assert.True(Shows(screens[2], "NevoSmartTurnWizardLandscapeView"));
            Assert.False(Shows(screens[3], "NevoSmartTurnWizardLandscapeView"));
            Assert.True(Shows(screens[3], "NevoSmartAppLandscapeView"));
        }

        [Fact]
        public void AboutShowsThePackageVersion()
        {
            using var app = new AppSession();
            string screen = Screens(app.Run(Script(FirstStart, About, new[] { "screen" })))[1];
            // versionName lives in the Android XML namespace. If the attribute is missing, the
            // cast gives null and the assert would only look for "Software version ".
            string version = (string)XDocument.Load(Path.Combine(AppDir, "Properties", "AndroidManifest.xml")).Root
                .Attribute(XName.Get("versionName", "http://schemas.android.com/apk/res/android"));

            Assert.True(Shows(screen, "AboutWindow"));
            Assert.Contains("\"Software version " + version + "\"", screen);
            Assert.Contains("\"Check for updates\"", screen);
        }

        [Fact]
        public void FeedbackOpensAMailToTheFeedbackAddress()
        {
            using var app = new AppSession();
            string output = app.Run(Script(FirstStart, About, new[] { "tap 640 400", "wait 1500" }));

            // The expected intent line is built from the app's own string resources, so it follows
            // any change to the address or subject.
            Assert.Contains("[intent] start activity chooser \"Send using...\" for android.intent.action.SEND type=plain/text android.intent.extra.EMAIL=\""
                + AppString("Email_Feedback_To") + "\" android.intent.extra.SUBJECT=\"" + AppString("Email_Feedback_Subject") + "\"", output);
        }

        [Fact]
        public void CheckForUpdatesTellsTheServersVersionAndOpensTheMarket()
        {
            using var app = new AppSession();
            // The 8 s wait leaves time for the version check to answer before the snapshot is
            // taken.
            string output = app.Run(Script(FirstStart, About, new[] { "tap 640 522", "wait 8000", "screen", "tap 640 453", "wait 1000" }));

            // LocalServers/Data/codes.json offers versionCode 24, "2.4.0"; the manifest has versionCode 1.
            Assert.Contains("\"Version 2.4.0 is available.\"", Screens(output)[1]);
            Assert.Contains("[notification 1] New version available: NevoSmart version 2.4.0 is available.", output);
            Assert.Contains("[intent] start activity android.intent.action.VIEW data=market://details?id=com.fentetro.NevoSmart", output);
        }

        [Fact]
        public void HelpOpensTheHelpUrlInTheBrowser()
        {
            using var app = new AppSession();
            string output = app.Run(Script(FirstStart, new[] { "tap 1165 30", "wait 1500", "tap 1050 300", "wait 1500" }));

            // Carriage returns are removed and "\n" is appended, so the URL must end the logged
            // line and cannot be a mere prefix of a longer one.
            Assert.Contains("for android.intent.action.VIEW data=" + AppString("HelpURL") + "\n", output.Replace("\r", ""));
        }

        [Fact]
        public void SettingsPagesAreSavedAndInForce()
        {
            using var app = new AppSession();
            // The first run creates the data files. The test then edits the saved configuration
            // between runs.
            app.Run(FirstStart);
            // The TV set up with a code (as the Add device wizard stores it), so the widget page lists it.
            string file = Path.Combine(app.DataDirectory, "files", "Config", "NevoConfig.xml");
            Configuration config;
            using (var s = File.OpenRead(file))
                config = Configuration.Load(s);
            // Indexing throws if the first run saved no room or no device.
            Device tv = config.AllRooms[0].Devices[0];
            tv.CodeSet = "T0178";
            tv.IsGhostedDevice = false;
            // File.Create truncates the file, so the rewritten configuration replaces the old one
            // completely.
            using (var s = File.Create(file))
                Assert.True(config.Save(s));

            // This second run begins with a plain wait, not FirstStart, because the first run
            // already completed the welcome steps.
            string output = app.Run(Script(new[] { "wait 6000" }, Settings, new[] {
                "tap 818 481", "wait 500",                                                      // sound off
                "tap 640 310", "wait 1500", "tap 667 321", "wait 500",                          // widget: status bar off,
                "tap 765 390", "wait 1000", "tap 780 560", "wait 1000", "tap 414 240", "wait 1000", // widget device TV, back
                "tap 640 367", "wait 1500", "tap 720 320", "wait 1000", "tap 740 478", "wait 1000", "tap 414 240", "wait 1000", // region Canada
                "tap 640 424", "wait 1500", "tap 640 417", "wait 500", "tap 873 240", "wait 3000", "screen" })); // portrait, close

            Assert.Equal("F", Setting(app, "SoundOn"));
            Assert.Equal("F", Setting(app, "Statusbar"));
            // The widget setting stores the chosen device's registration number as text.
            Assert.Equal(tv.RegistrationNumber.ToString(), Setting(app, "ActiveWidget"));
            Assert.Contains("<Settings Region=\"CA\">", SavedConfiguration(app));
            // Both values are checked together. OrientationMode is saved as the enum's integer
            // value.
            Assert.Equal(new[] { "T", ((int)Orientation.Vertical).ToString() }, new[] { Setting(app, "OrientationLock"), Setting(app, "OrientationMode") });
            Assert.Contains("[screen] orientation portrait 800x1280", output);
            Assert.True(Shows(Screens(output)[1], "NevoSmartAppPortraitView"));
            // A third run that starts in portrait shows the locked orientation survives a restart.
            Assert.Contains("activity: FENTETRO.Nevo.NevoSmartActivity portrait", app.Run("wait 6000", "screen"));
        }

        [Fact]
        public void FactoryResetClearsSettingsBlasterAndGuideData()
        {
            using var app = new AppSession();
            // A dummy logo under EPG gives the reset guide data to delete, and the EPG directory
            // is expected to be gone afterwards.
            string logos = Path.Combine(app.DataDirectory, "files", "EPG", "10001", "Logos");
            Directory.CreateDirectory(logos);
            File.WriteAllText(Path.Combine(logos, "10001.png"), "logo");
            string output = app.Run(Script(FirstStart, Settings, new[] { "tap 818 481", "wait 500", // sound off
                "tap 640 538", "wait 1500", "tap 515 503", "wait 1500", "screen", "tap 785 505", "wait 4000", "screen" }));

            string[] screens = Screens(output);
            Assert.Contains("\"Are you sure you want to reset all settings?\"", screens[1]);
            Assert.Contains("\"Living Room\"", screens[2]);
            // The reset must also reach the local blaster, as recorded in the session's IR log.
            Assert.Contains("MasterReset\tblaster=LOCALIR", app.IrLog);
            Assert.False(Directory.Exists(Path.Combine(app.DataDirectory, "files", "EPG")));
            Assert.Equal("T", Setting(app, "SoundOn"));
            // Exactly one Room element may remain in the saved configuration after the reset.
            Assert.Single(Regex.Matches(SavedConfiguration(app), "<Room>"));
        }

        // The rules these jobs rest on, through the app's classes in-process.

        [Fact]
        public void ResetRestoresDefaultSettingsButKeepsTheFirstRunDone()
        {
            // A unique temp file per test keeps settings from leaking between tests, since
            // InitAppSettings reinitialises the process-wide Instance.
            string file = Path.Combine(Path.GetTempPath(), "nevo-settings-" + Guid.NewGuid().ToString("N") + ".xml");
            AppSettings.InitAppSettings(file);
            AppSettings settings = AppSettings.Instance;
            settings.IsFirstTimeAppStart = false;
            settings.SoundOn = false;
            settings.StatusBarOn = false;
            settings.HomeScreenWidget = 4;
            settings.OrientationLock = false;
            settings.SetDefaultDevice(3, null);
            settings.Reset();

            // Reloading from the file checks what Reset wrote, not just the in-memory values.
            AppSettings.InitAppSettings(file); // as written by Reset
            settings = AppSettings.Instance;
            Assert.True(settings.SoundOn);
            Assert.True(settings.StatusBarOn);
            Assert.Equal(-1, settings.HomeScreenWidget);
            Assert.True(settings.OrientationLock);
            Assert.Equal(-1, (int)settings[AppSettings.DefaultRoomKey]);
            // Reset restores the defaults above but leaves the first-run flag false.
            Assert.False(settings.IsFirstTimeAppStart);
            File.Delete(file);
        }

        [Fact]
        public void ResetConfigurationLeavesOneLivingRoomAndNoBlasters()
        {
            Configuration config = Templates.CreateDefaultConfiguration();
            Room kitchen = config.NewRoom(config.AllLocations[0], config.DefaultUser);
            kitchen.Label = "Kitchen";
            config.ResetConfiguration();

            // NewRoom added a second room before the reset, so Single shows the reset removed it.
            Room room = Assert.Single(config.AllRooms);
            Assert.Equal("Living Room", room.Label);
            Assert.Same(room, config.DefaultLocation.DefaultRoom);
            // AllBlasters may be null after the reset. The ?? fallback lets Assert.Empty accept
            // either null or an empty list.
            Assert.Empty(config.AllBlasters ?? new Blaster[0]);
        }

        [Fact]
        public void OrientationIsChosenFromTheAppearanceSettings()
        {
            AppSettings.InitAppSettings(Path.Combine(Path.GetTempPath(), "nevo-settings-" + Guid.NewGuid().ToString("N") + ".xml"));
            var activity = new NevoSmartActivity();
            try
            {
                AppSettings.Instance.OrientationLock = true;
                AppSettings.Instance.OrientationMode = Orientation.Vertical;
                // The same activity is re-evaluated after each settings change. The lock decides
                // between sensor and fixed orientation, and the mode chooses portrait or
                // landscape.
                activity.UpdateOrientaionLock();
                Assert.Equal(ScreenOrientation.Portrait, activity.RequestedOrientation);
                AppSettings.Instance.OrientationMode = Orientation.Horizontal;
                activity.UpdateOrientaionLock();
                Assert.Equal(ScreenOrientation.Landscape, activity.RequestedOrientation);
                AppSettings.Instance.OrientationLock = false;
                activity.UpdateOrientaionLock();
                Assert.Equal(ScreenOrientation.Sensor, activity.RequestedOrientation);
            }
            finally
            {
                activity.RequestedOrientation = ScreenOrientation.Landscape;
            }
        }

        [Fact]
        public void RegionsAreListedOnceAndTheClickSoundFollowsTheSoundSetting()
        {
            // Points the host at the app project, so the resource manager reads the project's own
            // region descriptions.
            StandInHost.AppDirectory = AppDir;
            var context = new Application();
            NevoResourceManager.Initalize(context);
            // The descriptions must come in this order with no repeats, and the lookup by
            // description must return the matching value.
            Assert.Equal(new[] { "United States", "Rest of the world", "Canada" }, EnumEx.GetDescriptions(typeof(Regions)).ToArray());
            Assert.Equal(Regions.CA, EnumEx.GetValueFromDescription<Regions>("Canada"));

            AppSettings.InitAppSettings(Path.Combine(Path.GetTempPath(), "nevo-settings-" + Guid.NewGuid().ToString("N") + ".xml"));
            AudioHelper.Initialize(context);
            var output = new StringWriter();
            // Click sounds are captured in a StringWriter. Output goes back to Console.Out in
            // finally so later tests print normally.
            StandInHost.Out = output;
            try
            {
                AppSettings.Instance.SoundOn = false;
                AudioHelper.AudioClick();
                Assert.DoesNotContain("[sound]", output.ToString());
                AppSettings.Instance.SoundOn = true;
                AudioHelper.AudioClick();
                Assert.Contains("[sound] click", output.ToString());
            }
            finally
            {
                StandInHost.Out = Console.Out;
            }
        }
    }
}
