using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using FENTETRO.Nevo.ObjectStore;

namespace FENTETRO.Nevo.Config
{
	/// <summary>
	/// Serializable Shortcut class.  This class represents the literal Shortcut that
	/// the user sees and interacts with in the Remote Control software.  It is
	/// associated with a Room and a User, duplication amongst the users is handled
	/// by those classes.  The RawEvents property is a record of the actions performed
	/// by the user when the short was created, or the events called when it is played
	/// back. The Events property is an Optimized set of RawEvents.
	/// </summary>
	[XmlRootAttribute("Shortcut")]
	public class Shortcut : NevoBase
	{
		#region Constants
		/// <summary>
		/// Duration in milliseconds, matching the millisecond delays worked out in Import.
		/// </summary>
		public const int DefaultShortcutDuration = 350;
		#endregion

		#region Member Variables
		protected string _icon = string.Empty;
		#endregion

		#region Construction
		public Shortcut(Room room, User user)
			: base()
		{
			if (user == null || room == null)
				throw new ArgumentNullException();

			_init();

			// This constructor associates after _init, unlike Shortcut(Room), which associates
			// first and calls _init afterwards.
			Associate(room, user);
		}

		public Shortcut(Room room)
			: base()
		{
			if (room == null ||
				room.Store == null) 
				throw new ArgumentException("room cannot be null and must be in objet store");

			// use the default user for the passed in room
            User user = (room.Store as Configuration).DefaultUser;

			// associate to shortcut with the room and the
			// user.
			Associate(room, user);

			// continue initialization
			_init();
		}

		public Shortcut(Room room, List<KeyLogEvent> events)
			: base()
		{
			// initialize the essential data for a new shortcut before importing the events
			_init();
			// Events are imported before the shortcut is linked to a room. The room is not checked
			// for null, so a null room throws a NullReferenceException.
			Import(events);
            User user = (room.Store as Configuration).DefaultUser;
			Associate(room, user);
		}

		private void _init()
		{
			RawEvents = new List<KeyLogEvent>();
		}

		public Shortcut() : base() 
		{
			_init();
		}
		#endregion

		#region Association
		/// <summary>
		/// Associates this Shortcut with the specified Room and User.
		/// </summary>
		/// <param name="room"></param>
		/// <param name="user"></param>
		/// <returns></returns>
		public bool Associate(Room room, User user)
		{
			if (user == null || room == null)
				throw new ArgumentNullException();

            // The new shortcut goes after the room's current highest Order; for orders 0 to 3 it
            // gets 4. An empty room leaves Order unchanged.
            if (room.Shortcuts.Count > 0)
                this.Order = room.Shortcuts.Max(f => f.Order) + 1;

            // This adds the two-item room and shortcut link; the three-item link with the user is
            // added after it.
            this.Associate(room);

			return (base.Associate(new IStorable[] { room, user, this }));
		}

        public bool Associate(Room room)
        {
            if (room == null)
                throw new ArgumentNullException();

            if (room.Shortcuts.Count > 0)
                this.Order = room.Shortcuts.Max(f => f.Order) + 1;

            return (base.Associate(new IStorable[] { room, this }));
        }

		/// <summary>
		/// Disassociates this Shortcut from the specified Room and User.
		/// </summary>
		/// <param name="room"></param>
		/// <param name="user"></param>
		/// <returns></returns>
		public bool Disassociate(Room room, User user)
		{
			return (base.Disassociate(new IStorable[] { room, user, this }));
		}

		/// <summary>
		/// Disassociates this Shortcut from the specified Room.
		/// </summary>
		/// <param name="room"></param>
		/// <returns></returns>
		public bool Disassociate(Room room)
		{
			return (base.Disassociate(new IStorable[] { room, this }));
		}
		#endregion

		#region Properties

		/// <summary>
		/// Clone this Shortcut to create an exact copy of it.
		/// </summary>
		/// <returns></returns>
		public Shortcut Clone()
		{
			Shortcut dst = new Shortcut();
			CloneAttributes(dst);

			dst.Icon = Icon;

			if (this.RawEvents != null)
			{
				dst.RawEvents = new List<KeyLogEvent>();
				// Only the list is copied. The events in it are the same objects, so the copy and
				// the original share them.
				dst.RawEvents.AddRange(RawEvents);
			}

			dst.Optimized = Optimized;

			dst.EndState = this.EndState;

			return dst;
		}

		/// <summary>
		/// Compresses the KeyLogEvents down to their most efficient.
		/// </summary>
		public void Compress()
		{
		}

		/// <summary>
		/// Import a log of events.
		/// </summary>
		/// <param name="log"></param>
		public void Import(List<KeyLogEvent> log)
		{
			if (log == null || log.Count == 0)
				throw new InvalidOperationException("log is null or contains no elements.");

			// Events are sorted by time so the gaps worked out below are never based on
			// out-of-order entries.
			List<KeyLogEvent> events = (from s in log orderby s.Date select s).ToList();


			DateTime ctime = events[0].Date;
			int RawDur = events[0].Duration;

			foreach (KeyLogEvent ev in events)
			{
				// Only key-down events are kept; every other type is dropped, apart from its
				// effect on the timing.
				if (ev.EventType == KeyLogEventType.KeyDown)
				{
					KeyLogEvent enew = ev.ShallowCopy();
					// The gap is the time since the previous key press began, minus that press's
					// duration. For example, a press at 0 ms lasting 100 ms and the next press at
					// 350 ms give a 250 ms delay. Keys that overlap or follow at once give zero or
					// less, and no delay is added.
					int stime = (int)(enew.Date - ctime).TotalMilliseconds - RawDur;
					ctime = enew.Date;
					RawDur = enew.Duration;

					if (stime > 0)
					{
						Config.DebugWriteLine("+++Shortcut: add delay = "+stime);
						KeyLogEvent ev1 = new KeyLogEvent { Duration = stime,
															EventType = KeyLogEventType.Delay };

						RawEvents.Add(ev1);
					}
					RawEvents.Add(enew);
				}
			}
		}



		/// <summary>
		/// The EndState of this Shortcut.  This is typically the Activitiy
		/// the Shortcut was engaged for such as "Watch a Movie" or in some
		/// cases it can be an odd state such as "Music Library".
		/// </summary>
		[XmlElement("EndState")]
		public EndState EndState { get; set; }

		/// <summary>
		/// An Array of KeyLogEvents, it can contain RawEvents or Optimized
		/// events.
		/// </summary>
		[XmlElement("Events")]
		public KeyLogEvent[] Events
		{
			get
			{
				try
				{
					if (this.Optimized)
					{
						// optimize the shortcut on the fly
						var ret = Optimizer.OptimizeShortcut(RawEvents, this.Store as Configuration);
						if (ret != null)
							return ret.ToArray();
					}
					else
					{
						if (RawEvents != null)
							return RawEvents.ToArray();
					}
				}
				catch (Exception ex)
				{
					Config.Debug(ex.ToString());
				}

				return new KeyLogEvent[0];

			}
		}

		/// <summary>
		/// Whether or not there are KeyLogEvents associated with this
		/// Shortcut.
		/// </summary>
		public bool HasCommands
		{
			get
			{
				return (this.RawEvents != null && this.RawEvents.Count > 0);
			}
		}

		/// <summary>
		/// The name of the Icon that represents this Shortcut.
		/// </summary>
		[XmlElement("Icon")]
		public string Icon
		{
			get { return _icon; }
			set
			{
				// The updated flag only collects changes: once set by a real change, setting the
				// same value again does not clear it. Listeners are notified even when nothing
				// changed.
				_isUpdated |= (_icon != value);
				_icon = value;
				NotifyOnUpdate();
			}
		}

		/// <summary>
		/// Whether or not the KeyLogEvents associated with this Shortcut are
		/// Optimized.
		/// </summary>
		[XmlElement("Optimized")]
		public bool Optimized { get; set; }

		/// <summary>
		/// The Raw KeyLogEvents associated with this Shortcut.  The events
		/// we be contained in each Key's Channel of the Optomized property.
		/// </summary>
		[XmlElement("Events")]
		public List<KeyLogEvent> RawEvents {get; set; }
		#endregion
	}
}
