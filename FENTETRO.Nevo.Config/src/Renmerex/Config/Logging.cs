/*
 * Records key presses and app events in KeyLog, a storable list of KeyLogEvent entries, but only
 * while Enabled is true; when it is false every logging call returns without change. A key press
 * adds a KeyDown event stamped with the local time, the device's codeset and its registration
 * number. LogKeyUp must follow its key-down, since it works on the last event in the list. It
 * either stores the press length as that event's Duration or, when the press ran too long or came
 * from another device, appends a StopIR event instead. Tag is a property attribute that holds one
 * number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using FENTETRO.Nevo.ObjectStore;

namespace FENTETRO.Nevo.Config
{
    /// <summary>
    /// Holds one unsigned number, given at construction, for the property it marks.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]    
    public class Tag : Attribute {
        public Tag(uint TagNumber) { Value = TagNumber; }
        public uint Value { get; set; }
    }

    [XmlRoot("KeyLog")]
    public class KeyLog : StorableBase
    {
        /// <summary>
        /// Starts with an empty event list so the logging methods can add to it without checking
        /// for null.
        /// </summary>
        public KeyLog()
            : base()
        {
            if (Events == null) Events = new List<KeyLogEvent>();
        }

        [XmlElement("Enabled")]
        public bool Enabled { get; set; }

        [XmlElement("Events")]
        public List<KeyLogEvent> Events { get; set; }

        /// <summary>
        /// App events carry only their type: Date stays at DateTime's default value, and no device
        /// or codeset is recorded.
        /// </summary>
        public void LogAppEvent(KeyLogEventType type)
        {
            if (Enabled == false) return;

            Events.Add(new KeyLogEvent()
            {
                EventType = type
            });
        }

        public void LogKeyDown(Control c, Anchor a)
        {
            if (Enabled == false) return;

            // The null check comes after the Enabled check, so a null control throws only while
            // logging is on.
            if (c == null) throw new ArgumentNullException();

            var e = new KeyLogEvent();
            e.Codeset = c.ParentDevice.CodeSet;
            e.Date = DateTime.Now;
            e.EventType = KeyLogEventType.KeyDown;
            // This overload leaves KeyNumber at zero.
            e.Outron = c.GetOutronForAnchor(a);
            e.DeviceRN = c.ParentDevice.RegistrationNumber;

            Events.Add(e);
        }

        public void LogKeyDown(Device device, string Outron, int KeyNumber)
        {
            if (Enabled == false) return;

            var e = new KeyLogEvent();
            e.Codeset = device.CodeSet;
            e.Date = DateTime.Now;
            e.EventType = KeyLogEventType.KeyDown;
            e.Outron = Outron;
            e.DeviceRN = device.RegistrationNumber;
            e.KeyNumber = KeyNumber;

            Config.DebugWriteLine("++++ Log Key Event: DOWN - " + e.Date.ToString("hh:mm:ss.fff"));

            Events.Add(e);
        }

        /// <summary>
        /// this is called when keyup.
        /// 1. compute duration, 
        /// 2. If long duration, or switch devices, Add a StopIR event to kill the IR.
        /// </summary>
        public void LogKeyUp(Device device)
        {
            // There is nothing to measure without an earlier event. The last event is taken as the
            // key-down that this key-up ends, whatever its type.
            if (Enabled == false || Events == null || Events.Count == 0) return;

            var LastEvent = Events.Last();

            // compute duration
            int Duration = (int)(DateTime.Now - LastEvent.Date).TotalMilliseconds;
            Config.DebugWriteLine("++++ Log Key Event: UP - " + Duration);

            // For example, a press logged at 10:00:00.000 and released at 10:00:00.250 gives 250
            // ms, which is stored on that event. With a null device the duration is always stored.
            // Otherwise, a different registration number, a negative value or more than 30000 ms
            // adds a StopIR event dated now and leaves the last event's Duration untouched.
            if (device != null)
            {
                // if it's too big or we switched devices, stop IR
                if (device.RegistrationNumber != LastEvent.DeviceRN
                    || Duration < 0 || Duration > 30 * 1000)
                {
                    Events.Add(new KeyLogEvent()
                    {
                        Date = DateTime.Now,
                        DeviceRN = device == null ? 0 : device.RegistrationNumber,
                        EventType = KeyLogEventType.StopIR,
                        Codeset = device == null ? null : device.CodeSet,
                    });
                    return;
                }
            }

            LastEvent.Duration = Duration;
        }

        public List<KeyLogEvent[]> Segment(string Codeset)
        {
            return null;
        }
    }

    [XmlRoot("KeyLogEventType")]
    [Obfuscation(Exclude = true)]
    public enum KeyLogEventType {
        None,
        KeyDown,
        Delay,
        StopIR,
        AppExit,
        AppTimeout
    }

    [XmlRoot("KeyLogEvent")]
    public class KeyLogEvent
    {
        public KeyLogEvent()
        { 
        }

        [XmlElement("Codeset")]
        public string Codeset { get; set; }

        [XmlElement("Date")]
        public DateTime Date { get; set; }

        /// <summary>
        /// XmlSerializer does not write this field, so it is lost when the log is saved and
        /// reloaded.
        /// </summary>
        [XmlIgnore]
        public int DeviceDelay { get; set; }

        [XmlElement("DeviceRN")]
        public int DeviceRN { get; set; }

        [XmlElement("Duration")]
        public int Duration { get; set; }

        [XmlElement("EventType")]
        public KeyLogEventType EventType { get; set; }

        [XmlElement("KeyGroup")]
        public KeyGroup KeyGroup { get; set; }

        [XmlElement("KeyNumber")]
        public int KeyNumber { get; set; }

        [XmlElement("Outron")]
        public string Outron { get; set; }

        /// <summary>
        /// Copies only the fields named in the initializer; Codeset, KeyGroup and DeviceDelay stay
        /// at their defaults in the copy.
        /// </summary>
        public KeyLogEvent CopyOnlyShortcutFields()
        {
            return new KeyLogEvent() {
                Date = Date,
                DeviceRN = DeviceRN,
                Duration = Duration,
                EventType = EventType,
                Outron = Outron,
                KeyNumber = KeyNumber
            };
        }

        /// <summary>
        /// MemberwiseClone copies every field, and the two string fields share the same immutable
        /// instances.
        /// </summary>
        public KeyLogEvent ShallowCopy()
        {
            return (KeyLogEvent)MemberwiseClone();
        }
    }
}
