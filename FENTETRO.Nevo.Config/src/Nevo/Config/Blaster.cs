/*
 * Holds one IR blaster's network and platform settings as an XML-serialized object-store item. It
 * links the blaster to devices and rooms, and removes it from the store when a deletion notice
 * arrives and it has no associations left. Associate builds a two-item array with the other object
 * first and this blaster second, then passes it to the base class. Notify reacts to the events the
 * store delivers.
 */
using System.Xml.Serialization;
using FENTETRO.Nevo.ObjectStore;

namespace FENTETRO.Nevo.Config
{
    [XmlRoot("Blaster")]
    public class Blaster : NevoBase
    {
        public Blaster() : base()
        {
        }

        [XmlElement("Address")]
        public string Address { get; set; }

        [XmlElement("Default")]
        public bool Default { get; set; }
        [XmlElement("IRKeepAlive")]
        public bool IRKeepAlive { get; set; }

        [XmlElement("MAC")]
        public string MACAddress { get; set; }

        [XmlElement("Platform")]
        public string Platform { get; set; }

        [XmlElement("Port")]
        public int Port { get; set; }

        [XmlElement("Blaster")]
        public BlasterVariant Variant
        {
            get;
            set;
        }

        public bool Associate(Device device)
        {
            //Ensures that we get notified of the Device's deletion.
            return base.Associate(new IStorable[] { device, this });
        }

        /// <summary>
        /// Same pairing as the device overload, with the room first and this blaster second.
        /// </summary>
        public bool Associate(Room room)
        {
            return base.Associate(new IStorable[] { room, this });
        }

        public override bool Notify(NotifyParams p)
        {
            // While events are suppressed, every notice is acknowledged without acting on it.
            if (SuppressEvents)
                return true;

            switch (p.Event)
            {
                case NotifyEvent.DELETED:
                    // A deletion elsewhere removes this blaster only once nothing is associated
                    // with it; a null association list counts as empty.
                    if (Associations == null || Associations.Count == 0)
                        Store.DeleteItem(this);
                    break;

                case NotifyEvent.ADDED:
                    break;
                case NotifyEvent.MODIFIED:
                    break;
                case NotifyEvent.CLOSING:
                    break;
                case NotifyEvent.CLOSED:
                    break;
                case NotifyEvent.REFRESH:
                    break;
                case NotifyEvent.LOADED:
                    break;
                case NotifyEvent.OPENED:
                    break;
            }
            return true;
        }
    }
}
