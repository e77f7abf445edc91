using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using FENTETRO.Nevo.ObjectStore;

namespace FENTETRO.Nevo.Config
{
	/// <summary>
	///  This class serves the purpose of bagging the entire configuration
	///  so it can be serialized on its own.
	/// </summary>
	[XmlRootAttribute("ConfigXmlBag")]
	public class ConfigXmlBag : Serializer<ConfigXmlBag>
	{
		/// <summary>
		/// Default Construcor.
		/// </summary>
		public ConfigXmlBag() {}

		/// <summary>
		/// Array of Blaster Binaries contained by this Bag.
		/// </summary>
		[XmlArray("BlasterBinaries")]
		public BlasterBinary[] BlasterBinaries { get; set; }

		/// <summary>
		/// Array of Blasters contained by this Bag.
		/// </summary>
		[XmlArray("Blasters")]
		public Blaster[] Blasters { get; set; }

		/// <summary>
		/// Array of Devices contained by this Bag.
		/// </summary>
		[XmlArray("Devices")]
		public Device[] Devices { get; set; }

		/// <summary>
		/// A KeyLog Contained by this Bag.
		/// </summary>
		[XmlElement("KeyLog")]
		public KeyLog KeyLog { get; set; }

		/// <summary>
		/// An Array of all Location objects in the Bag.
		/// </summary>
		[XmlArray("Locations")]
		public Location[] Locations { get; set; }

		/// <summary>
		/// An Array of all Room Objects in the Bag.
		/// </summary>
		[XmlArray("Rooms")]
		public Room[] Rooms { get; set; }

		/// <summary>
		/// The Settings kept in the Bag.
		/// </summary>
		[XmlElement("Settings")]
		public ConfigSettings[] Settings { get; set; }

		/// <summary>
		/// Array of Shortcut Objects in the Bag.
		/// </summary>
		[XmlElement("Shortcuts")]
		public Shortcut[] Shortcuts { get; set; }

		/// <summary>
		/// An Array of User Objects in the Bag.
		/// </summary>
		[XmlArray("Users")]
		public User[] Users { get; set; }

		/// <summary>
		/// The Version of the Bag (as we've broke some backward compatibility,
		/// we need to start versioning our XML.
		/// </summary>
		[XmlElement("Version")]
		public string Version { get; set; }

		/// <summary>
		/// Constructs an instance of the Bag class holding all data
		/// contained in the Configuration Class passed in.
		///
		/// Bagging a configration is the process of removing abstrct
		/// bindings and replacing them with concrete quantities.
		/// </summary>
		/// <param name="c"></param>
		public void Bag(Configuration c)
		{
			// set the version of our serialization code
			Version = "0.1";

			// bag our users
			Users = c.AllUsers;

			// bag our keylog
			KeyLog = c.KeyLog;

			// bag our locations
			Locations = c.AllLocations;

			// baag our rooms
			Rooms = c.AllRooms;

			// bag our devices
			Devices = c.AllDevices;

			// bag our settings
			Settings = c.AllSettings;

			// bag our shortcuts
			Shortcuts = c.AllShortcuts;

			// bag our blasters
			Blasters = c.AllBlasters;

			// bag our blaster binaries
			BlasterBinaries = c.AllBlasterBinaries;

			// do a final sanity check, just make sure the number of objects
			// we have in our bag = the number of objects in the configuration.
			int cnt =
				(Settings == null ? 0 : Settings.Length) +
				(Shortcuts == null ? 0 : Shortcuts.Length) +
				(Users == null ? 0 : Users.Length) +
				(KeyLog == null ? 0 : 1) +
				(Locations == null ? 0 : Locations.Length) +
				(Rooms == null ? 0 : Rooms.Length) +
				(Devices == null ? 0 : Devices.Length) +
				(Blasters == null ? 0 : Blasters.Length) +
				(BlasterBinaries == null ? 0 : BlasterBinaries.Length);

			// The total covers all nine object kinds, with the KeyLog counting as one. It must
			// equal c.Count exactly, so if an object kind is added to Configuration without being
			// bagged here, every save fails.
			if (cnt != c.Count)
				throw new System.NotImplementedException("Something went horribly wrong during serializatiuon.");


		}

		/// <summary>
		/// Constructs a Configuration Object from the data contained in this bag.
		/// </summary>
		/// <returns></returns>
		public Configuration UnBag()
		{
			// The import order is fixed: settings, shortcuts, users, key log, locations, rooms,
			// devices, blasters, blaster binaries. Arrays that are null after loading are skipped.
			Configuration ret = new Configuration();

			if (Settings != null)
				ret.Import(Settings);

			if (Shortcuts != null)
				ret.Import(Shortcuts);

			if (Users != null)
				ret.Import(Users);
		
			if (KeyLog != null)
				ret.Import(KeyLog);

			if (Locations != null)
				ret.Import(Locations);

			if (Rooms != null)
				ret.Import(Rooms);

			if (Devices != null)
				ret.Import(Devices);

			if (Blasters != null)
				ret.Import(Blasters);

			if (BlasterBinaries != null)
				ret.Import(BlasterBinaries);

			return ret;
		}
	}

    /// <summary>
    /// Handles "foreach" type looping thinggies.
    /// 
    /// Usage is basically:
    ///     foreach(YourType var1 in new Enumerator(typeof(YourType), followedby_index_optional)) { ... }
    ///     
    /// You must ensure type of the variable matches the type of the enumerator, otherwise an InvalidCast will
    /// occur.
    /// </summary>
    public class Enumerator : System.Collections.IEnumerable
    {
        int start;
        System.Array vals;

        public Enumerator(Type t) { _init(t); }
        /// <summary>
        /// StartPosition skips the first enum values in declaration order; a start of 1 leaves out
        /// the first value. A start at or past the count yields nothing.
        /// </summary>
        public Enumerator(Type t, int StartPosition) { start = StartPosition; _init(t); }
        void _init(Type t)
        {
             // t must be an enum type, or Enum.GetValues throws ArgumentException.
             vals = Enum.GetValues(t);
        }
        public System.Collections.IEnumerator GetEnumerator()
        {
            // start at first element to n
            for (int x = start; x < vals.Length; x++) yield return vals.GetValue(x);
        }
    }
}
