using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using FENTETRO.Nevo.ObjectStore;

namespace FENTETRO.Nevo.Config
{
	/// <summary>
	/// Serializable User class.  This class represents the different end-users of
	/// the remote that can have different combinations of Rooms, Devices, and
	/// Shortcuts.
	/// </summary>
	public class User : NevoBase
	{
		#region Construction
		public User(Configuration configuration)
		{
			_init();

			// Attach this User to the specified configuration.
			Store = configuration;
			// The store must be set before AddItem is called, so configuration must not be null or
			// a NullReferenceException is thrown first.
			configuration.AddItem(this);
		}

		//used for serialization
		public User()
		{
			_init();
		}
		#endregion

		#region Properties
		/// <summary>
		/// The Default Device the User is using.
		/// </summary>
		[XmlElement("DDRN")]
		public int DDRN { get; set; }

		/// <summary>
		/// The Default Location for the user (-1 if none)
		/// </summary>
		public Location DefaultLocation
		{
			get
			{
				// -1, a number missing from the store, or an object of another type all give null,
				// so a stale DLRN never causes an error.
				if (this.DLRN == -1 || Store.ContainsItem(DLRN) == false)
					return null;

				var location = Store.GetObject(DLRN);

				if (!(location is Location))
					return null;

				return (Location)location;
			}
			set
			{
				// The event fires before DLRN is updated, so a handler that reads DefaultLocation
				// still sees the old location.
				if (LocationChanged != null)
					LocationChanged(Configuration.ChangeType.Selection, value);

				DLRN = (value == null) ? -1 : value.RegistrationNumber;
			}
		}

		/// <summary>
		/// The Default Room for the user (-1 if none)
		/// </summary>
		public Room DefaultRoom
		{
			get
			{
				Config.DebugWriteLine(" Reading User.DefaultRoom: " + DRRN);
				if (DRRN == -1 || Store.ContainsItem(DRRN) == false)
					return null;

				var room = Store.GetObject(DRRN);

				if (!(room is Room))
					return null;

				return (Room)room;
			}
			set
			{
				DRRN = (value == null) ? -1 : value.RegistrationNumber;
				Config.DebugWriteLine(" Setting User.DefaultRoom: " + DRRN);
			}
		}

		/// <summary>
		/// Identifies the User as the Default User for the Configuration.
		/// </summary>
		public bool DefaultUser { get; set; }

		/// <summary>
		/// The Default Location Registration Number for the User.
		/// </summary>
		[XmlElement("DLRN")]
		public int DLRN { get; set; }

		/// <summary>
		/// The Default Room Registration Number for the User.
		/// </summary>
		[XmlElement("DRRN")]
		public int DRRN { get; set; }

		/// <summary>
		/// The list (array/string) of "favourites" that the user has.
		/// </summary>
		[XmlArray("Favorites")]
		public List<string> Favorites { get; set; }

		/// <summary>
		/// The list of shows the user is interested in.
		/// </summary>
		[XmlArray("MyShows")]
		public List<string> MyShows { get; set; }

		/// <summary>
		/// Guide settings of the user.
		/// </summary>
		[XmlArray("UserGuideSettings")]
		public List<UserGuideSettings> UserGuideSettings { get; set; }
		#endregion

		#region Delegates

		public delegate void LocationDelegate(Configuration.ChangeType change, Location location);
		#endregion

		#region Events

		/// <summary>
		/// Fired when the Default Location changes for this User.
		/// </summary>
		public event LocationDelegate LocationChanged;
		#endregion

		#region Initialization
		/// <summary>
		/// Performs initialization that is common to all constructors.
		/// </summary>
		private void _init()
		{
			// The null checks matter because the serializer may assign these lists after
			// construction. The constructors always start with empty lists.
			if (Favorites == null)
				Favorites = new List<string>();

			if (MyShows == null)
				MyShows = new List<string>();

			if (UserGuideSettings == null)
				UserGuideSettings = new List<UserGuideSettings>();
		}
		#endregion
	}
}
