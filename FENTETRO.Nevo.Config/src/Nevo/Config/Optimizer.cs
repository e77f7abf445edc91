/*
 * Reorders recorded key presses into a faster shortcut. A press whose outron descriptor marks it
 * as breaking leaves its device busy until that device's next press. OptimizeShortcut moves
 * presses for other devices into that wait, keeps any leftover wait as a DeviceDelay and raises
 * short presses to MinTX. ReGap then puts delay events between presses. Breaks resolves devices
 * through a per-call cache, FindMovable picks candidates and GapSizeInMS measures the wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENTETRO.Nevo.Config
{
    public class Optimizer
    {
        public const int InterDelay = 250;
        public const int MinTX = 350;
        public static KeyLogEvent GapEvent;

        public static bool Breaks(KeyLogEvent KLE, Configuration Config, Dictionary<int, Device> Cache)
        {
            if (KLE == null)
                return false;
            Device dev = null;

            // The cache is optional; when given, each device is looked up in the configuration
            // once and then reused.
            if (Cache == null || !Cache.ContainsKey(KLE.DeviceRN))
            {
                dev = Config.GetObject(KLE.DeviceRN) as Device;
                if (dev == null)
                    return false;
                if (Cache != null)
                    Cache.Add(KLE.DeviceRN, dev);
            }
            else
                dev = (Device)Cache[KLE.DeviceRN];

            BlasterVariant var = BlasterVariant.QS;
            if (dev.GetBlaster() != null)
                var = dev.GetBlaster().Variant;

            OutronDescriptor OD = MasterControl.Instance.GetOutronDescriptor(var, dev.DeviceType, KLE.Outron);

            if (OD != null)
                return OD.Breaks;

            return false;
        }

        public static int EventLengthInMS(KeyLogEvent Event)
        {
            // A press of at least MinTX counts as its duration plus InterDelay, e.g. 400 gives
            // 650; a shorter press counts as 600, which is MinTX plus InterDelay once it is raised
            // to MinTX.
            if (Event == null)
                return 0;
            else if (Event.Duration >= MinTX)
                return Event.Duration + InterDelay;
            else
                return 600;
        }

        public static int FindMovable(List<KeyLogEvent> Events, int Breaker, int ignore, Configuration Config, Dictionary<int, Device> Cache)
        {
            List<int> BreakingDevices = new List<int>();
            BreakingDevices.Add(Events[Breaker].DeviceRN);
            int cnt = 0;

            // Scans after the breaker, skipping presses for the breaker's device and for any
            // device that itself breaks, and returns the index of the ignore-th remaining press,
            // or -1.
            for (int i = Breaker + 1; i < Events.Count; i++)
            {
                if (Breaks(Events[i], Config, Cache))
                    BreakingDevices.Add(Events[i].DeviceRN);

                if (!BreakingDevices.Contains(Events[i].DeviceRN))
				{
                    if (cnt == ignore)
                        return i;
                    cnt++;
				}
            }
            return -1;
        }

        public static int GapSizeInMS(List<KeyLogEvent> Events, KeyLogEvent Event)
        {
            if (Events == null || Event == null)
                throw new ArgumentNullException();

            int index = Events.FindIndex(0, e => (e == Event));
            if (index < 0)
                throw new ArgumentException("Event not in Events");

            // The gap runs from this press to the next press on the same device, as the difference
            // of their recorded dates; with no later press it is 0.
            int gap = Events.FindIndex(index + 1, e => (e.DeviceRN == Event.DeviceRN));
            if (gap >= 0)
                return (int)((Events[gap].Date - Events[index].Date).TotalMilliseconds);
            return 0;
        }

        public static void Move(List<KeyLogEvent> Events, int source, int dest)
        {
            KeyLogEvent ToMove = Events[source];
            Events.RemoveAt(source);
            Events.Insert(dest, ToMove);
        }

        public static List<KeyLogEvent> OptimizeShortcut(List<KeyLogEvent> Events, Configuration Config)
        {
            if (Events == null || Events.Count == 0 || Config == null)
                return null;

            Dictionary<int, Device> Cache = new Dictionary<int, Device>();

            List<KeyLogEvent> ClampedEvents = new List<KeyLogEvent>();

            // Only key-down presses pass, each through CopyOnlyShortcutFields, into a new list, so
            // the caller's list order is untouched.
            foreach (KeyLogEvent KLE in Events)
                if (KLE != null && KLE.EventType == KeyLogEventType.KeyDown)
                    ClampedEvents.Add(KLE.CopyOnlyShortcutFields());

            for (int i = 0; i < ClampedEvents.Count; i++)
            {
                int gap;
                if (Breaks(ClampedEvents[i], Config, Cache))
                {
                    if ((gap = GapSizeInMS(ClampedEvents, ClampedEvents[i])) > 0)
                    {
                        int movable = 0;
                        int cnt = 0;
                        // Each pass moves the next free press to just after the breaker and the
                        // presses already moved, and cnt tells FindMovable to skip those. E.g. a
                        // 2000 ms gap with 650 ms presses drops to 1350, 700, then 50, where the
                        // loop stops; a FindMovable result of 0 or -1 also ends it.
                        while (gap > InterDelay && (movable = 
                            FindMovable(ClampedEvents, i, cnt, Config, Cache)) > 0)
                        {
                            gap -= EventLengthInMS(ClampedEvents[movable]);
                            Move(ClampedEvents, movable, i + 1 + cnt);
                            cnt++;
                        }
                        // Any wait still left is attached to the last moved press, or to the
                        // breaker itself when none moved.
                        if (gap > 0)
                            ClampedEvents[i + cnt].DeviceDelay = gap;
                        for (int j = i; j < i + cnt; j++)
                            if (ClampedEvents[j].Duration < MinTX)
                                ClampedEvents[j].Duration = MinTX;
                        // Skips past the moved presses; the one now at i still gets the MinTX
                        // floor below.
                        i += cnt;
                    }
                }
                if (ClampedEvents[i].Duration < MinTX)
                    ClampedEvents[i].Duration = MinTX;
            }

            return ReGap(ClampedEvents);
        }

        /// <summary>
        /// Inserts a delay after each event but the last: the event's DeviceDelay if non-zero, else
        /// the shared InterDelay gap. An empty list gives an empty result.
        /// </summary>
        public static List<KeyLogEvent> ReGap(List<KeyLogEvent> Events)
        {
            List<KeyLogEvent> ReGapped = new List<KeyLogEvent>();

            // One shared delay event is reused for every default gap, so the same object appears
            // many times in the result.
            if (GapEvent == null)
                GapEvent = new KeyLogEvent() { EventType = KeyLogEventType.Delay, Duration = InterDelay };

            if (Events.Count == 0)
                return ReGapped;

            KeyLogEvent lastEvent = Events[Events.Count - 1];

            foreach (KeyLogEvent KLE in Events)
            {
                ReGapped.Add(KLE);
                // Compared by reference, so no delay follows the final event.
                if (KLE != lastEvent)
                {
                    if (KLE.DeviceDelay != 0)
                    {
                        ReGapped.Add(new KeyLogEvent() { Duration = KLE.DeviceDelay, EventType = KeyLogEventType.Delay });
                    }
                    else
                        ReGapped.Add(GapEvent);
                }
            }

            return ReGapped;
        }
    }
}
