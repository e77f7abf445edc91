/*
 * A place that owns rooms through store associations and remembers a default room by its
 * registration number (`LRRN`). Association, dissociation and update notifications about its rooms
 * are turned into `RoomChanged` events of kind Create, Delete or Modify. Selecting a default room
 * raises a Selection event.
 */
using System.Linq;

namespace FENTETRO.Nevo.Config
{
	public class Location : NevoBase
	{
		public delegate void RoomDelegate (Configuration.ChangeType change, Room room);

		public event FENTETRO.Nevo.Config.Location.RoomDelegate RoomChanged;

		[System.Xml.Serialization.XmlIgnore]
		public Room DefaultRoom {
			get {
				Config.DebugWriteLine (" Reading Location.DefaultRoom: " + LRRN);
				Room result = null;
				// An `LRRN` of -1 or 0 means no choice was made, and the first room by `Order` is
				// used. Otherwise the room with that registration number is returned, or null when
				// none matches.
				if (LRRN == -1 || LRRN == 0) {
					if (Rooms != null) {
						result = Rooms.FirstOrDefault ();
					}
					return result;
				}
				Room[] rooms = Rooms;
				for (int i = 0; i < rooms.Length; i++) {
					Room room = rooms [i];
					if (room.RegistrationNumber == LRRN) {
						return room;
					}
				}
				return result;
			}
			set {
				if (value == null) {
					// Clearing the default stores -1, which the getter treats as "first room".
					LRRN = -1;
				} else {
					LRRN = value.RegistrationNumber;
				}
				Config.DebugWriteLine (" Setting Location.DefaultRoom: " + LRRN);
				if (RoomChanged != null) {
					RoomChanged (Configuration.ChangeType.Selection, value);
				}
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("Elevation")]
		public double Elevation    {
			get;
			set;
		}

		/// <summary>
		/// The XML element is named "Lattitude"; renaming it changes which element is read and
		/// written.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("Lattitude")]
		public double Latitude    {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElementAttribute("Longitude")]
		public double Longitude    {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElementAttribute("LRRN")]
		public int LRRN    {
			get;
			set;
		}

		[System.Xml.Serialization.XmlIgnore]
		public Room[] Rooms {
			get {
				return (from f in base.Associated ().OfType<Room> ()
				orderby f.Order
				select f).ToArray ();
			}
		}

		public Location (Configuration configuration)
		{
			base.Store = configuration;
			configuration.AddItem (this);
		}

		public Location ()
		{
		}

		public virtual bool Associate (Room room)
		{
			return Associate (new FENTETRO.Nevo.ObjectStore.IStorable[] {
				room,
				this
			});
		}

		public virtual bool Disassociate (Room room)
		{
			return Disassociate (new FENTETRO.Nevo.ObjectStore.IStorable[] {
				room,
				this
			});
		}

		public bool IsFull ()
		{
			// Always false.
			return false;
		}

		public override bool Notify (FENTETRO.Nevo.ObjectStore.NotifyParams p)
		{
			switch (p.Event) {
			case FENTETRO.Nevo.ObjectStore.NotifyEvent.Associated:
			case FENTETRO.Nevo.ObjectStore.NotifyEvent.Dissasociated:
			{
				if (p.Asoc == null || RoomChanged == null) {
					return true;
				}
				Room[] array = p.Asoc.OfType<Room> ().ToArray ();
				Location[] array2 = p.Asoc.OfType<Location> ().ToArray ();
				// Only an event linking exactly one room and exactly one location is reported;
				// anything else is ignored.
				if (array == null || array2 == null || array.Length != 1 || array2.Length != 1) {
					return true;
				}
				if (!SuppressEvents) {
					RoomChanged ((p.Event == FENTETRO.Nevo.ObjectStore.NotifyEvent.Associated) ? Configuration.ChangeType.Create : Configuration.ChangeType.Delete, array [0]);
				}
				break;
			}
			case FENTETRO.Nevo.ObjectStore.NotifyEvent.Update:
				// Update notifications that `Device` forwards to rooms do not come from a `Room`,
				// so they raise nothing here.
				if (p.From is Room && !SuppressEvents && RoomChanged != null) {
					RoomChanged (Configuration.ChangeType.Modify, p.From as Room);
				}
				break;
			}
			return true;
		}
	}
}
