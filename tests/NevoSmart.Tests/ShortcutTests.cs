using System;
using System.IO;
using System.Linq;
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
                if (Directory.Exists(Path.Combine(dir.FullName, "006_FENTETRONevo", "Assets")))
                    StandInHost.AppDirectory = Path.Combine(dir.FullName, "006_FENTETRONevo");
            // The key maps (which keys break a shortcut) are templates among the app's assets.
            FENTETRO.Nevo.Config.Config.Context = new global::Android.App.Application();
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
