using System;
using System.Xml.Serialization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Collections.Generic;

using FENTETRO.Nevo.ObjectStore;

#if !JS_CONFIG && !__MonoCS__
using System.Xml.Schema;
#endif

using System.Linq;

namespace FENTETRO.Nevo.Config
{
    /// <summary>
    /// Configuration
    /// </summary>
    public class Configuration : StoreBase
    {
        ///<summary>
        /// Constructor
        ///</summary>
        public Configuration()
        {
            MasterControl.Instance.Configuration = this; // Keep all MasterControls in sync
        }

        /// <summary>
        /// Kind of change reported to listeners.
        /// </summary>
        public enum ChangeType : int
        {
            Add = 0,
            Remove = 1,
            Modify = 2,
            Selection = 3,
            Reorder = 5,

            // Other spellings, as the views write them. ConfigSettings reports a settings change
            // as Modify, so UserSettings is Modify. The control panel's Inserted is a device or
            // page put in it: the selection the room and the device report.
            Create = Add,
            Added = Add,
            Delete = Remove,
            Deleted = Remove,
            Removed = Remove,
            Changed = Modify,
            Edit = Modify,
            Updated = Modify,
            UserSettings = Modify,
            ChangeSelection = Selection,
            // The control panel binds the selected device and shows a selected page on Inserted:
            // the only change Room.DefaultDevice and Device.DefaultPage raise, Selection.
            Inserted = Selection,
            // The main view closes the device wizard, shows the remote and offers the set-up button
            // of a ghosted device on Reload: the selection of a room's device.
            Reload = Selection,
            Set = Selection,
        }

        /// <summary>
        /// Signature of user change notifications.
        /// </summary>
        public delegate void UserDelegate(ChangeType change, User user);

        /// <summary>
        /// Raised when the default user changes.
        /// </summary>
        public event UserDelegate UserChanged;

        #region Properties

        /// <summary>
        /// Blaster properties
        /// </summary>
        public BlasterBinary[] AllBlasterBinaries
        {
            get
            {
                return objTree.Values.OfType<BlasterBinary>().ToArray();
            }
        }

        /// <summary>
        /// Get a list of all blasters.
        /// </summary>
        public Blaster[] AllBlasters  // property
        {
            get
            {
                IEnumerable<Blaster> blasters = objTree.Values.OfType<Blaster>();
                return blasters != null ? blasters.ToArray<Blaster>() : null;
            }
        }

        /// <summary>
        /// Get a list of all Devices.
        /// </summary>
        public Device[] AllDevices  // property
        {
            get
            {
                return objTree.Values.OfType<Device>().ToArray();
            }
        }

        /// <summary>
        /// Get a list of all Devices that have a blaster.
        /// </summary>
        public Device[] AllDevicesWithBlasters  // property
        {
            get
            {
                return objTree.Values.OfType<Device>().Where(s => s.GetBlaster() != null).ToArray();
            }
        }

        /// <summary>
        /// Get a list of all Locations.
        /// </summary>
        public Location[] AllLocations  // property
        {
            get
            {
                return objTree.Values.OfType<Location>().ToArray();
            }
        }

        /// <summary>
        /// Get a list of all Rooms.
        /// </summary>
        public Room[] AllRooms  // property
        {
            get
            {
                return objTree.Values.OfType<Room>().ToArray();
            }
        }

        /// <summary>
        /// Get a list of all configuration Settings.
        /// </summary>
        public ConfigSettings[] AllSettings  // property
        {
            get
            {
                return objTree.Values.OfType<ConfigSettings>().ToArray();
            }
        }

        /// <summary>
        /// Get a list of all Shortcuts.
        /// </summary>
        public Shortcut[] AllShortcuts  // property
        {
            get
            {
                return objTree.Values.OfType<Shortcut>().ToArray();
            }
        }

        /// <summary>
        /// Get a list of all Users.
        /// </summary>
        public User[] AllUsers  // property
        {
            get
            {
                return objTree.Values.OfType<User>().ToArray();
            }
        }

        /// <summary>
        /// Get/Set Default Blaster.
        /// </summary>
        public Blaster DefaultBlaster  // property
        {
            get
            {
                // Sanity check
                Blaster[] blasters = objTree.Values.OfType<Blaster>().Where(s => s.Default).ToArray();
                if (blasters.Length != 0)
                {
                    // Return first blaster found
                    return blasters[0];
                }
                return null;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException();
                }

                // Sanity check
                Blaster[] blasters = AllBlasters;
                if (blasters == null || blasters.Length == 0)
                {
                    throw new InvalidOperationException();
                }

                // Reset default flags
                foreach (Blaster blaster in blasters)
                {
                    blaster.Default = false;
                }

                // Set new default blaster
                value.Default = true;
            }
        }

        /// <summary>
        /// Get Default Location.
        /// </summary>
        public Location DefaultLocation  // property
        {
            get
            {
                // For now we will only have a single location per store
                if (AllLocations != null && AllLocations.Length != 0)
                {
                    return AllLocations[0];
                }

                return null;
            }
        }

        /// <summary>
        /// Get/Set Default User.
        /// </summary>
        public User DefaultUser  // property
        {
            get
            {
                try
                {
                    // Default return mechanism
                    User user = objTree.Values.OfType<User>().Where(s => s.DefaultUser).FirstOrDefault();
                    return user == null ? objTree.Values.OfType<User>().FirstOrDefault() : user;
                }
                catch (Exception ex)
                {
                }

                // None found
                return null;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException();
                }

                // Sanity check
                User[] users = AllUsers;
                if (users == null || users.Length == 0)
                {
                    throw new InvalidOperationException();
                }

                // Reset default flags
                foreach (User user in users)
                {
                    user.DefaultUser = false;
                }

                // Set new default
                value.DefaultUser = true;

                // Notify about change.
                if (UserChanged != null) 
                    UserChanged(ChangeType.Selection, value);
            }
        }

        /// <summary>
        /// Get the KeyLog.
        /// </summary>
        public KeyLog KeyLog  // property
        {
            get
            {
                try
                {
                    // Default return mechanism
                    KeyLog keyLog = objTree.Values.OfType<KeyLog>().FirstOrDefault();
                    if (keyLog == null)
                    {
                        keyLog = new KeyLog();
                        AddItem(keyLog);
                    }
                    return keyLog;
                }
                catch (Exception ex)
                {
                }

                return null;
            }
        }

        /// <summary>
        /// Get all KeyLogs.
        /// </summary>
        public KeyLog[] KeyLogs  // property
        {
            get
            {
                try
                {
                    if (objTree.Values != null)
                        return objTree.Values.OfType<KeyLog>().ToArray();
                }
                catch (Exception ex)
                {
                }

                return null;
            }
        }


        /// <summary>
        /// Set/Get region
        /// </summary>
        public Regions Region
        {
            get { return this.Settings.Region; }
            set { this.Settings.Region = value; }
        }


        /// <summary>
        /// Get the current configuration settings.
        /// </summary>
        public ConfigSettings Settings  // property
        {
            get
            {
                try
                {
                    // Default return mechanism
                    ConfigSettings[] settings = objTree.Values.OfType<ConfigSettings>().ToArray();
                    ConfigSettings retSettings = null;
                    if (settings == null || settings.Length == 0)
                    {
                        // None found, need to create one
                        retSettings = new ConfigSettings();
                        AddItem(retSettings);
                    }
                    else
                    {
                        retSettings = settings[0];
                    }
                    return retSettings;
                }
                catch (Exception ex) 
                { 

                }

                // None found
                return null;
            }
        }

        /// <summary>
        /// Get the UCE Room
        /// </summary>
        public Room UCERoom
        {
            get
            {
                try
                {
                    return objTree.Values.OfType<Room>().Where(r => r.Name == "UCEActivities").FirstOrDefault();
                }
                catch (Exception ex)
                {
                }

                return null;
            }
        }

        private bool SaveInternal(string path)
        {
            bool ret = false;
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    ret = this.Save(fs);
                    Config.DebugWriteLine(string.Format("Saved configuration to {0}: {1}", path, ret));
                }
            }
            catch (Exception ex)
            {
            }
            return ret;
        }
        #endregion
        
        #region Find Methods

        public Blaster FindBlaster(BlasterVariant variant)
        {
            // Get matching blasters
            try
            {
                // Default return mechanism
                return objTree.Values.OfType<Blaster>().Where(s => s.Variant == variant).FirstOrDefault();
            }
            catch (Exception ex)
            {
            }

            // None found
            return null;
        }

        public Blaster FindBlaster(string MAC)
        {
            // Get matching blasters
            try
            {
                // Default return mechanism
                Blaster b = objTree.Values.OfType<Blaster>().Where(s => s.MACAddress == MAC).FirstOrDefault();
                if (b == null)
                    b = objTree.Values.OfType<Blaster>().Where(s => s.Label == MAC).FirstOrDefault();
                return b;

            }
            catch(Exception ex)
            {
            }

            // None found
            return null;
        }

        public Blaster[] FindBlastersByVariant(BlasterVariant variant)
        {
            // Get matching blasters
            try
            {
                // Default return mechanism
                IEnumerable<Blaster> blasters = 
                    objTree.Values.OfType<Blaster>().Where(s => s.Variant == variant);

                if (blasters == null || blasters.Count() == 0)
                {
                    return null;
                }

                return blasters.ToArray();
            }
            catch(Exception ex)
            {
            }

            // None found
            return null;
        }

        /// <summary>
        /// Get a device corresponding to device's unique identifier.
        /// </summary>
        /// <param name="rn">Device's unique ID</param>
        /// <returns>The device object.</returns>
        public Device FindDevice(int rn)
        {
            Device device = null;
            try
            {
                if (rn != -1 && AllDevices != null)
                {
                    device = AllDevices.SingleOrDefault(f => f.RegistrationNumber == rn);
                }
            }
            catch (Exception ex)
            {
            }
            return device;
        }

        /// <summary>
        /// Get a room corresponding to room's unique identifier.
        /// </summary>
        /// <param name="rn">Room's unique ID</param>
        /// <returns>The room object</returns>
        public Room FindRoom(int rn)
        {
            Room room = null;
            try
            {
                if (rn != -1 && AllRooms != null)
                {
                    room = AllRooms.SingleOrDefault(f => f.RegistrationNumber == rn);
                }
            }
            catch (Exception ex) 
            { 
            }
            return room;
        }

        public bool HasAnyValidDevice()
        {
            bool ret = false;

            try
            {
                Room[] rooms = this.AllRooms;
                if (rooms != null) {
                    ret = (rooms.Where(r => r.HasValidDevices()).FirstOrDefault() != null);
                }
            }
            catch(Exception ex)
            {
            }

            return ret;
        }
        #endregion        

		public User[] FindUsersByName ( string Name )
		{
			// Sanity check			
			if ( string.IsNullOrEmpty ( Name ) )
			{
				throw new ArgumentException () ;
			}
			try {
				// Default return mechanism
				return objTree.Values.OfType<User> ().Where ( s => string.Compare ( s.Name, Name, true ) == 0 ).ToArray () ;
			} catch ( Exception ex ) {
			}
			// None found
			return null ;
        }       
 
        /// <summary>
        /// Load a configuration file from a stream.
        /// </summary>
        /// <param name="InputStream">Stream containing configuration document.</param>
        /// <returns>Configuration object.</returns>
        public static Configuration Load ( Stream InputStream )
        {
            Configuration config = ((ConfigXmlBag)new XmlSerializer(typeof(ConfigXmlBag)).Deserialize(InputStream)).UnBag();
            config.RemoveUCEActivities();
            // Saved pages come back without their device (ParentDevice is not serialized).
            foreach (Device device in config.AllDevices)
                if (device.TemplatePages != null)
                    foreach (Page page in device.TemplatePages)
                        page.SetParents(device);
            return config;
        }

        /// <summary>
        /// Load a configuration file from a file.
        /// </summary>
        /// <param name="FullPath">Full filesystem path containing configuration file.</param>
        /// <returns>Configuration object.</returns>
        public static Configuration Load(string FullPath)
        {
            try
            {
                // Open file and call general load routine
                using(FileStream fs = new FileStream(FullPath, FileMode.Open))
                {
                    return Load(fs);
                }
            }
            catch(Exception ex)
            {
            }

            // Could not open file
            return null;
        }

        /// <summary>
        /// Add a new Blaster to a configuration.
        /// </summary>
        /// <returns>New Blaster instance</returns>
        /// <param name="Blaster"> Blaster type to add.</param>
        /// <returns></returns>
        public Blaster NewBlaster(BlasterVariant variant)
        {
            // Sanity check
            Blaster[] blasters = AllBlasters;

            bool Default = (blasters == null || blasters.Length == 0);
            Blaster blaster = new Blaster();
            blaster.Variant = variant;
            blaster.Default = Default;
            AddIfNeeded(blaster);
            return blaster;
        }

        public BlasterBinary NewBlasterBinary(BlasterVariant Blaster, string Codeset, int[] KeyMap)   // method
        {
            BlasterBinary BlasterProperty = new BlasterBinary();
            BlasterProperty.Variant = Blaster;
            BlasterProperty.KeyMap = KeyMap;
            BlasterProperty.Codeset = Codeset;
            AddIfNeeded(BlasterProperty);
            return BlasterProperty;
        }
        /// <summary>
        /// Add a new device to the config.
        /// </summary>
		/// <param name="room">The room to add the device to.</param>
		/// <param name="user">The user/owner of the device.</param>
		/// <returns>New instance of device.</returns>
        public virtual Device NewDevice(Room room, User user)
        {
            // Sanity check
            if (room == null || user == null)
            {
                throw new ArgumentException();
            }

            Device device = new Device(room, user);            
            AddIfNeeded(device);
            return device;
        }

        /// <summary>
        /// Add a new Location.
        /// </summary>
        /// <returns>New Location instance</returns>
        public virtual Location NewLocation()
        {
            Location location = new Location(this);            
            AddIfNeeded(location);
            return location;
        }

        /// <summary>
        /// Add a new room to the config.
        /// </summary>
        /// <param name="location">The location of the room.</param>
        /// <param name="user">The room's user/owner.</param>
		/// <returns>New instance of Room.</returns>
        public virtual Room NewRoom(Location location, User user)
        {
            // Sanity check
            if (location == null || user == null)
            {
                throw new ArgumentException();
            }

            // Propagate store to user (in case user 
            // was created by a different store).  We
            // want to use 'this' instance's store instead.
            if(user.Store == null)
            {
                user.Store = this;
            }

            Room room = new Room(location, user);            
            AddIfNeeded(room);
            return room;
        }

        /// <summary>
        /// Add a new User to the configuration.
        /// </summary>
        /// <returns>New User instance</returns>
        public User NewUser()
        {
            User user = new User(this);            
            AddIfNeeded(user);

            return user;
        }

        public void RemoveEntities(IStorable[] entities)
        {
            if (entities != null)
            {
                for (int i = 0; i < entities.Length; i++)
                {
                    this.DeleteItem(entities[i].RegistrationNumber);
                }
            }
        }

        public void RemoveUCEActivities()
        {
            if (this.objTree == null)
                return;

            Room ucert = this.UCERoom;
            if (ucert != null)
            {
                IStorable[] ucedevices = ucert.Devices;
                this.AllLocations[0].SuppressEvents = true;
                if (ucedevices != null)
                {
                    foreach(Device d in ucedevices)
                    {
                        if (d != null)
                             d.SuppressEvents = true;
                     }
                }

                Config.Debug("\t\tRemoving devices...");
                RemoveEntities(ucedevices);

                Blaster ucblaster = ucert.Blaster;
                if (ucblaster != null)
                {
                    RemoveEntities(new IStorable[] { ucblaster });
                }

                ucert.SuppressEvents = true;
                RemoveEntities(new IStorable[] { ucert });
                this.AllLocations[0].SuppressEvents = false;
            }
        }
        public void ResetConfiguration()
        {
            Config.Debug("Resetting configuration...");
            try
            {
                IStorable[] entities = this.AllDevices;
                this.AllLocations[0].SuppressEvents = true;
                if (entities != null)
                {
                    foreach (Device d in entities)
                    {
                        if (d != null)
                            d.SuppressEvents = true;
                    }
                }

                Config.Debug("\t\tRemoving devices...");
                RemoveEntities(entities);

                entities = this.AllBlasters;

                Config.Debug("\t\tRemoving blasters...");
                RemoveEntities(entities);

                entities = this.AllBlasterBinaries;

                Config.Debug("\t\tRemoving blaster binaries...");
                RemoveEntities(entities);
                
                entities = this.AllRooms;
                if (entities != null)
                {
                    foreach (Room d in entities)
                    {
                        if (d != null)
                            d.SuppressEvents = true;
                    }
                }

                Config.Debug("\t\tRemoving rooms...");
                RemoveEntities(entities);

                this.AllLocations[0].SuppressEvents = false;
                this.DefaultUser.DefaultRoom = null;
                this.DefaultLocation.DefaultRoom = null;
                
                Config.Debug("\t\tAdding default room...");
                Room room = new Room(this.DefaultLocation, this.DefaultUser);
                room.Name = "Default Room";
                room.Label = "Living Room";
                Config.Debug("\t\tSetting default room...");
                this.DefaultUser.DefaultRoom = room;

                Config.Debug("\t\tSetting default location...");
                this.DefaultLocation.DefaultRoom = room;
                this.DefaultLocation.DefaultRoom.DefaultDevice = room.DefaultDevice;

                Config.Debug("\t\tNotifying Configuration Reset...");
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Save this config instance to a file.
        /// </summary>
        /// <param name="fullPath">The filename with path to be saved to.</param>
        /// <returns>True if successful.</returns>
		public bool Save(string fullPath)
        {
            // Call the generic save method	

            return SaveInternal(fullPath);
        }

		/// <summary>
        /// Save this config to the target stream, sets save type.
        /// </summary>
		/// <param name="OutputStream">The target stream.</param>
		/// <returns>True if no errors occured.</returns>
        public bool Save(Stream OutputStream)
        {
            SaveTypeInProgress = SaveType.FULL;

            // Save ourselves to OutputStream
            try
            {
                ConfigXmlBag bag = new ConfigXmlBag();

                bag.Bag(this);

                new XmlSerializer(typeof(ConfigXmlBag)).Serialize(OutputStream, bag);
            }
            catch(Exception ex)
            {
                // Error occured
                return false;
            }
            finally
            {
                SaveTypeInProgress = SaveType.NONE;
            }

            // Completed save without errors
            return true;
        }
    }

}
