using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Runtime;
using FENTETRO.Nevo.Config;
using Xunit;

namespace NevoSmart.Tests
{
    // Shortcuts: record, run, edit and delete from the start as a user does them, and the rules they
    // rest on: the recording's order and gaps, the optimizer's rules.
    public class ShortcutTests
    {
        static ShortcutTests()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, "FENTETRO.Nevo", "Assets")))
                    StandInHost.AppDirectory = Path.Combine(dir.FullName, "FENTETRO.Nevo");
            // The key maps (which keys break a shortcut) are templates among the app's assets.
            FENTETRO.Nevo.Config.Config.Context = new global::Android.App.Application();
        }

        // First start (welcome Start, Skip tour), then a Samsung TV through Add device: type TV, brand
        // Samsung, Power and Menu worked, Finish. Before the wizards, 15 s after each start: with a UCE
        // box on the network (another session's LocalServers --uce), its activities are imported then,
        // the room list rebuilt and open wizards closed.
        static readonly string[] StartWithTv = { "wait 6000", "tap 1139 764", "wait 1500", "tap 1204 30", "wait 3000", "wait 12000",
            "tap 1246 30", "wait 1000", "tap 1050 104", "wait 2000", "tap 600 212", "wait 3000", "tap 600 296", "wait 5000",
            "tap 640 306", "wait 1500", "tap 860 306", "wait 3000", "tap 640 306", "wait 1500", "tap 860 306", "wait 3000",
            "tap 640 458", "wait 4000" };

        // The next start, past the UCE box's import (its activities are not saved, so imported again).
        static readonly string[] Restart = { "wait 6000", "wait 12000" };

        // Shortcuts tab, menu "Add shortcut", Record.
        static readonly string[] StartRecording = { "tap 350 30", "wait 1500", "tap 1246 30", "wait 1000", "tap 1050 104", "wait 2000",
            "tap 640 279", "wait 2000" };

        // On the TV's remote: Guide, Back, Info.
        static readonly string[] PressGuideBackInfo = { "tap 363 582", "wait 1000", "tap 948 582", "wait 1500", "tap 363 710", "wait 1000" };

        // Shortcuts tab, Stop recording.
        static readonly string[] StopRecording = { "tap 350 30", "wait 1500", "tap 640 279", "wait 2000" };

        // When done show: "A device remote", the Samsung TV.
        static readonly string[] LandOnTheTv = { "tap 640 168", "wait 1500", "tap 640 243", "wait 1500" };

        // Finish (the name as the wizard offers it); the save is done on a task, then the list rebuilt.
        static readonly string[] Finish = { "tap 640 391", "wait 8000" };

        static string[] Script(params string[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        static string[] Screens(string output)
        {
            return output.Split(new[] { "> screen" }, StringSplitOptions.None).Skip(1).ToArray();
        }

        // The names under the shortcut list's items (the device list's are lower).
        static string[] ShortcutNames(string screen)
        {
            return Regex.Matches(screen, @"Toggle \[\d+,189 160x32\] ""([^""]*)""").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        static Configuration SavedConfiguration(AppSession app)
        {
            using (var file = File.OpenRead(Path.Combine(app.DataDirectory, "files", "Config", "NevoConfig.xml")))
                return Configuration.Load(file);
        }

        static string[] Keys(Shortcut shortcut)
        {
            return shortcut.RawEvents.Where(e => e.EventType == KeyLogEventType.KeyDown).Select(e => e.Outron).ToArray();
        }

        // The companion's IR log: time, key and duration of each key sent.
        static Match[] IrSends(AppSession app)
        {
            return Regex.Matches(app.IrLog, @"^(\S+)\tSendIR\t.*codeset=T0054\tkey=(\d+)\tduration=(\d+)", RegexOptions.Multiline).Cast<Match>().ToArray();
        }

        [Fact]
        public void RecordedShortcutIsSavedWithTheKeysPressed()
        {
            using var app = new AppSession();
            string[] screens = Screens(app.Run(Script(StartWithTv,
                StartRecording, StopRecording, new[] { "screen", "tap 630 485", "wait 1500" },   // no key pressed
                StartRecording, new[] { "wait 62000", "screen", "tap 640 470", "wait 2000" },     // a minute without a key
                StartRecording, PressGuideBackInfo, StopRecording, LandOnTheTv,
                new[] { "tap 640 206", "wait 500", "del 12", "tap 640 391", "wait 500", "tap 640 391", "wait 1000", "screen",
                        "tap 640 206", "wait 500", "text Movie night", "tap 640 391", "wait 500" }, Finish, new[] { "home" })))
                // The list as the next start builds it from the saved configuration.
                .Concat(Screens(app.Run(Script(Restart, new[] { "tap 350 30", "wait 1500", "screen" })))).ToArray();

            Assert.Contains("\"No key presses were recorded for this shortcut.\"", screens[0]);
            Assert.Contains("\"The shortcut could not be recorded. Please try again.\"", screens[1]);
            Assert.Contains("\"Customize shortcut\"", screens[2]);                        // an empty name does not finish
            Assert.Matches(@"InputText \[[^\]]*\]\r?\n", screens[2]);
            Assert.Equal(new[] { "All off", "Play a game", "Watch TV", "Watch a movie", "Movie night" }, ShortcutNames(screens[3]));
            Assert.Equal(new[] { "34", "37", "35" }, IrSends(app).Skip(2).Select(m => m.Groups[2].Value).ToArray());  // after the code test's two

            Configuration config = SavedConfiguration(app);
            Assert.Equal(5, config.AllRooms[0].Shortcuts.Count);
            Shortcut shortcut = Assert.Single(config.AllRooms[0].Shortcuts, s => s.Label == "Movie night");
            Assert.Equal(new[] { "GDE", "BCK", "INF" }, Keys(shortcut));
            Assert.Equal(EndStateType.Device, shortcut.EndState.Target);
            Assert.Equal("Samsung TV", config.FindDevice(shortcut.EndState.TargetDeviceRN).Label);
            Assert.True(shortcut.Optimized);
        }

        [Fact]
        public void TappedShortcutSendsItsKeysInOrderWithTheirDelaysWhileItsDialogShowsThem()
        {
            using var app = new AppSession();
            // Recorded as pressed ("Optimize shortcut" switched off: its left half), so it runs with the delays recorded.
            string[] screens = Screens(app.Run(Script(StartWithTv, StartRecording, PressGuideBackInfo, StopRecording, LandOnTheTv,
                new[] { "tap 765 274", "wait 500" }, Finish, new[] { "tap 1000 139", "wait 1000", "screen", "wait 5000", "screen" })));

            Assert.Contains("RunShortcutDialog [", screens[0]);
            Assert.Contains("\"Running New shortcut\"", screens[0]);
            Assert.Contains("\"Samsung TV\"", screens[0].Substring(screens[0].IndexOf("RunShortcutDialog [")));
            Assert.Matches(@"Text \[[^\]]*\] ""(Guide|Back|Info)""\r?\n\s+Button \[[^\]]*\] ""Stop""", screens[0]);
            Assert.DoesNotContain("RunShortcutDialog [", screens[1]);

            // The keys pressed while recording, then the same keys again from the shortcut, as long and
            // as far apart as they were pressed (a key's delay runs from its release to the next key).
            Match[] recorded = IrSends(app).Skip(2).Take(3).ToArray(), run = IrSends(app).Skip(5).ToArray();
            Assert.Equal(new[] { "34", "37", "35" }, run.Select(m => m.Groups[2].Value).ToArray());
            Assert.False(Assert.Single(SavedConfiguration(app).AllRooms[0].Shortcuts, s => s.Label == "New shortcut").Optimized);
            DateTime[] pressed = recorded.Select(m => DateTime.Parse(m.Groups[1].Value)).ToArray(), sent = run.Select(m => DateTime.Parse(m.Groups[1].Value)).ToArray();
            for (int k = 1; k < 3; k++)
                Assert.InRange((sent[k] - sent[k - 1]).TotalMilliseconds, (pressed[k] - pressed[k - 1]).TotalMilliseconds - 400, (pressed[k] - pressed[k - 1]).TotalMilliseconds + 400);
            Assert.All(run, m => Assert.InRange(int.Parse(m.Groups[3].Value), 1, 349));
        }

        [Fact]
        public void EditedShortcutIsRecordedAgainAndADeletedOneIsGone()
        {
            using var app = new AppSession();
            app.Run(Script(StartWithTv, StartRecording, PressGuideBackInfo, StopRecording, LandOnTheTv, Finish));
            Assert.Equal(new[] { "GDE", "BCK", "INF" }, Keys(SavedConfiguration(app).AllRooms[0].Shortcuts.Single(s => s.Label == "New shortcut")));

            // Edit: Record again (beside Remove: Info, Guide), Stop, the TV still chosen, Finish.
            app.Run(Script(Restart, new[] { "tap 350 30", "wait 1500", "drag 1000 139 880 73 1000", "wait 1500", "tap 840 279", "wait 2000",
                "tap 363 710", "wait 1000", "tap 363 582", "wait 1000" }, StopRecording, new[] { "tap 640 243", "wait 1500" }, Finish));
            Assert.Equal(new[] { "INF", "GDE" }, Keys(SavedConfiguration(app).AllRooms[0].Shortcuts.Single(s => s.Label == "New shortcut")));

            string[] screens = Screens(app.Run(Script(Restart, new[] { "tap 350 30", "wait 1500", "drag 1000 139 1120 73 1000", "wait 1500",
                "screen", "tap 798 505", "wait 4000", "screen" })));
            Assert.Contains("\"Delete the shortcut New shortcut?\"", screens[0]);
            Assert.Equal(new[] { "All off", "Play a game", "Watch TV", "Watch a movie" }, ShortcutNames(screens[1]));
            Assert.DoesNotContain(SavedConfiguration(app).AllRooms[0].Shortcuts, s => s.Label == "New shortcut");
        }

        static Device NewDevice(Configuration config, string type, string codeset)
        {
            Device device = config.NewDevice(config.AllRooms[0], config.DefaultUser);
            device.DeviceType = type;
            device.CodeSet = codeset;
            return device;
        }

        static KeyLogEvent Key(Device device, string outron, DateTime date, int duration)
        {
            return new KeyLogEvent { EventType = KeyLogEventType.KeyDown, DeviceRN = device.RegistrationNumber, Codeset = device.CodeSet, Outron = outron, Date = date, Duration = duration };
        }

        [Fact]
        public void RecordingKeepsTheKeysPressedInOrderWithTheGapsBetweenThem()
        {
            Configuration config = Templates.CreateDefaultConfiguration();
            Device tv = NewDevice(config, "T", "T0054"), box = NewDevice(config, "C", "C1377");
            MasterControl recorder = MasterControl.Instance;
            if (recorder.Configuration == null)
                recorder.Configuration = config;
            KeyLog log = recorder.KeyLog;
            log.Enabled = true;
            log.LogKeyDown(tv, "MUT", 9);                    // before the recording: not part of it

            var shortcut = new Shortcut();
            recorder.StartShortcutRecording();
            Assert.True(recorder.IsShortcutRecordingInProgress);
            Thread.Sleep(20);
            log.LogKeyDown(tv, "GDE", 34);
            Thread.Sleep(50);
            log.LogKeyUp(null);                              // the key held 50 ms
            Thread.Sleep(200);
            log.LogKeyDown(box, "PLY", 12);
            log.LogKeyUp(tv);                                // another device's key up: a StopIR, not kept
            recorder.StopShortcutRecording(shortcut);

            Assert.False(recorder.IsShortcutRecordingInProgress);
            Assert.Empty(log.Events);
            Assert.Equal(new[] { KeyLogEventType.KeyDown, KeyLogEventType.Delay, KeyLogEventType.KeyDown }, shortcut.RawEvents.Select(e => e.EventType).ToArray());
            Assert.Equal(new[] { "GDE", "PLY" }, shortcut.RawEvents.Where(e => e.Outron != null).Select(e => e.Outron).ToArray());
            Assert.Equal(box.RegistrationNumber, shortcut.RawEvents[2].DeviceRN);
            Assert.InRange(shortcut.RawEvents[0].Duration, 40, 150);
            Assert.InRange(shortcut.RawEvents[1].Duration, 180, 400);  // from the key's release to the next key

            // A recording with no key leaves the shortcut without commands (the wizard then says so).
            var empty = new Shortcut();
            recorder.StartShortcutRecording();
            recorder.StopShortcutRecording(empty);
            Assert.False(empty.HasCommands);
            Assert.False(recorder.IsShortcutRecordingInProgress);
        }

        [Fact]
        public void OptimizerFillsThePowerKeysWaitWithOtherDevicesKeysAndClampsPresses()
        {
            Configuration config = Templates.CreateDefaultConfiguration();
            Device tv = NewDevice(config, "T", "T0054"), box = NewDevice(config, "C", "C1377");
            DateTime t = new DateTime(2026, 1, 1, 20, 0, 0);
            var raw = new[]
            {
                Key(tv, "POWER", t, 100),                                       // breaks: the TV needs time to wake
                new KeyLogEvent { EventType = KeyLogEventType.Delay, Duration = 900 },
                Key(tv, "GDE", t.AddMilliseconds(1000), 80),
                Key(box, "PLY", t.AddMilliseconds(1200), 400),
                new KeyLogEvent { EventType = KeyLogEventType.StopIR, DeviceRN = box.RegistrationNumber, Date = t.AddMilliseconds(1700) },
            }.ToList();

            var optimized = Optimizer.OptimizeShortcut(raw, config);

            // The box's key moves into the TV's 1000 ms wait (it takes 650); what is left, 350, follows it;
            // other keys are 250 apart; presses under 350 ms last 350; only keys and delays remain.
            Assert.Equal(new[] { "POWER", null, "PLY", null, "GDE" }, optimized.Select(e => e.Outron).ToArray());
            Assert.Equal(new[] { 250, 350 }, optimized.Where(e => e.EventType == KeyLogEventType.Delay).Select(e => e.Duration).ToArray());
            Assert.Equal(350, optimized.Last().Duration);
            Assert.Equal(350, optimized[0].Duration);   // the breaking key is clamped too
            Assert.Equal(5, raw.Count);
            Assert.Equal(80, raw[2].Duration);

            // Keys that do not break keep their order; a shortcut runs the optimized list when it is optimized.
            var shortcut = new Shortcut();
            shortcut.Associate(config.AllRooms[0]);
            shortcut.RawEvents.AddRange(new[] { Key(tv, "GDE", t, 80), Key(tv, "INF", t.AddMilliseconds(2000), 80) });
            Assert.Equal(new[] { 80, 80 }, shortcut.Events.Select(e => e.Duration).ToArray());
            shortcut.Optimized = true;
            Assert.Equal(new[] { "GDE", null, "INF" }, shortcut.Events.Select(e => e.Outron).ToArray());
            Assert.Equal(new[] { 350, 250, 350 }, shortcut.Events.Select(e => e.Duration).ToArray());
        }
    }
}
