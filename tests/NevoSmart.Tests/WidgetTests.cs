/*
 * Tests the home-screen widget and the status-bar remote. StartWithTv finishes a first start, then
 * rewrites the saved configuration so the next start loads a TV with a codeset. Later runs on the
 * same session add the widget or use the notification, and SentKeys reads back which IR keys
 * reached the local blaster. The last test runs in-process through StandInHost, with only an
 * Application object, and checks what the widget and the service do without the app behind them.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Runtime;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Services;
using Xunit;

namespace NevoSmart.Tests
{
    // The home-screen widget (NevoMiniRemoteWidget) and the status-bar remote (NevoForeGroundService).
    public class WidgetTests
    {
        /// <summary>
        /// The command prefix; each test appends the button's number.
        /// </summary>
        const string Button = "widget tap 1 RemoteWidgetLayout_LinearLayout1_Button";
        const string Notification = "notification tap 2131034739 "; // Resource.String.NevoNotification_Notification

        // First start (welcome, skip the tour), then the Living Room's TV gets LG code T0178.
        // The device is set up with the app's configuration classes, as the Add device wizard stores it
        // (DeviceTests runs the wizard itself).
        static void StartWithTv(AppSession app)
        {
            // This first run only completes the start, so the app writes its configuration file.
            app.Run("wait 6000", "tap 1139 764", "wait 1500", "tap 1204 30", "wait 3000");
            string file = Path.Combine(app.DataDirectory, "files", "Config", "NevoConfig.xml");
            Configuration config;
            using (var s = File.OpenRead(file))
                config = Configuration.Load(s);
            // The first device of the first room is the TV. It is given a codeset and marked as
            // not ghosted before the file is written back.
            Device tv = config.AllRooms[0].Devices[0];
            tv.CodeSet = "T0178";
            tv.IsGhostedDevice = false;
            // File.Create truncates the file, so the saved configuration fully replaces the old
            // one.
            using (var s = File.Create(file))
                Assert.True(config.Save(s));
        }

        /// <summary>
        /// Collects the key numbers, in the order sent, from IR log lines for the LOCALIR blaster
        /// with codeset T0178.
        /// </summary>
        static string[] SentKeys(AppSession app) => Regex.Matches(app.IrLog, @"SendIRMacro\tblaster=LOCALIR\tcodeset=T0178\tkey=(\d+)")
            .Cast<Match>().Select(m => m.Groups[1].Value).ToArray();

        [Fact]
        public void WidgetButtonsSendTheDeviceKeysAndHomeBringsBackTheApp()
        {
            using var app = new AppSession();
            StartWithTv(app);
            // Buttons 3, 4, 1, 2 and 5 are pressed in that order. Then "home" puts the app in the
            // background, button 6 is tapped, and the refresh broadcast is sent, with a dump
            // before button 6 and another at the end.
            string output = app.Run("wait 6000", "widget add", "wait 500",
                Button + "3", "wait 1200", Button + "4", "wait 1200", Button + "1", "wait 1200", Button + "2", "wait 1200", Button + "5", "wait 1200",
                "home", "wait 300", "screen", Button + "6", "wait 1000", "broadcast NEVOSMART_WIDGET_RECEIVER", "wait 500", "screen");

            Assert.Contains("[widget 1] layout miniremotewidget buttons: RemoteWidgetLayout_LinearLayout1_Button6->Home RemoteWidgetLayout_LinearLayout1_Button3->Play", output);
            Assert.Equal(new[] { "24", "25", "6", "7", "8" }, SentKeys(app)); // PLA, PAU, VL+, VL-, MUT
            // No Skip here: screens[0] is the output before the first dump, screens[1] the first
            // dump and everything run after it, screens[2] the last dump.
            string[] screens = output.Split(new[] { "> screen" }, System.StringSplitOptions.None);
            Assert.Contains("NevoSmartActivity landscape 1280x800 (in the background)", screens[1]);
            Assert.Contains("[toast]    Home", screens[1]);
            Assert.DoesNotContain("(in the background)", screens[2]);
            Assert.Contains("widget 1: layout miniremotewidget buttons: RemoteWidgetLayout_LinearLayout1_Button6->Home", screens[2]);
            // The refresh broadcast, named by its action alone, reaches the widget: it is drawn again.
            Assert.Contains("[widget 1] layout", screens[1].Substring(screens[1].IndexOf("> broadcast")));
        }

        [Fact]
        public void StatusBarRemoteShowsRoomAndDeviceUntilTheSettingIsCleared()
        {
            using var app = new AppSession();
            StartWithTv(app);
            // Play and Mute are tapped on the notification, then its device label. Then Settings >
            // Widget turns the status-bar switch off, and a last dump follows "home".
            string output = app.Run("wait 6000", "home", "wait 500", "screen",
                Notification + "PlayImageButton", "wait 1200", Notification + "MuteImageButton", "wait 1200", Notification + "DeviceLabel", "wait 1000",
                // Settings > Widget: the status-bar switch off, back, close
                "tap 1246 30", "wait 1000", "tap 1050 202", "wait 2000", "tap 440 310", "wait 1500", "tap 663 321", "wait 800",
                "tap 414 240", "wait 1000", "tap 873 240", "wait 1000", "home", "wait 500", "screen");

            string[] screens = output.Split(new[] { "> screen" }, System.StringSplitOptions.None);
            // screens[1] holds the first dump and the output of every later step, so the
            // notification's removal shows up there as well.
            Assert.Contains("notification 2131034739: layout ForegroundNotification RoomLabel=\"Living Room\" DeviceLabel=\"TV\" Icon=@tv1black", screens[1]);
            Assert.Contains("service: FENTETRO.Nevo.Services.NevoForeGroundService", screens[1]);
            Assert.Equal(new[] { "24", "8" }, SentKeys(app)); // PLA, MUT
            Assert.Contains("[notification 2131034739] removed", screens[1]);
            // After the switch is turned off, the final dump lists neither the notification nor
            // the service.
            Assert.DoesNotContain("notification", screens[2]);
            Assert.DoesNotContain("service:", screens[2]);
        }

        // In-process: the widget and the service with no application object behind them (the process
        // started for the broadcast only).
        [Fact]
        public void WithoutTheApplicationTheWidgetOnlyOpensTheAppAndTheServiceClearsItsNotification()
        {
            var context = new Application();
            var output = new StringWriter();
            // Host output is captured so toasts can be checked, and it is restored in the finally
            // block.
            StandInHost.Out = output;
            try
            {
                int id = StandInHost.AddAppWidget(typeof(NevoMiniRemoteWidget));
                var views = StandInHost.AppWidgets[id];
                // Both click intents carry the Home action, and the play button is invisible, so
                // tapping it does nothing.
                Assert.Equal(new[] { "Home", "Home" }, views.ClickIntents.Values.Select(p => p.Intent.Action).ToArray());
                Assert.Equal(global::Android.Views.ViewStates.Invisible, views.Visibilities[FENTETRO.Nevo.Resource.Id.RemoteWidgetLayout_LinearLayout1_Button3]);
                Assert.False(views.PerformClick(FENTETRO.Nevo.Resource.Id.RemoteWidgetLayout_LinearLayout1_Button3));
                // A PLAY broadcast reaches the widget but must not show a toast.
                context.SendBroadcast(new Intent(context, typeof(NevoMiniRemoteWidget)).SetAction(NevoMiniRemoteWidget.PLAY));
                Assert.DoesNotContain("[toast]", output.ToString());
                StandInHost.RemoveAppWidget(id);

                int note = FENTETRO.Nevo.Resource.String.NevoNotification_Notification;
                ((NotificationManager)context.GetSystemService(Context.NotificationService)).Notify(note, new Notification(0, "earlier", 0));
                var start = new Intent(context, typeof(NevoForeGroundService)).SetAction(NevoForeGroundService.ACTION_STARTSERVICE);
                context.StartService(start);
                Assert.False(StandInHost.Notifications.ContainsKey(":" + note));
                Assert.Single(StandInHost.Services.OfType<NevoForeGroundService>());
                Assert.True(context.StopService(start));
                Assert.Empty(StandInHost.Services.OfType<NevoForeGroundService>());
            }
            finally
            {
                StandInHost.Out = System.Console.Out;
            }
        }
    }
}
