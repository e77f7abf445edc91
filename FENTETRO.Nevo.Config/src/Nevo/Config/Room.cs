using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using FENTETRO.Nevo.ObjectStore;

namespace FENTETRO.Nevo.Config
{
	/// <summary>
	/// Serializable Room class.  This class represents the literal Room that the
	/// user sees and interacts with in the Remote Control software.  It is
	/// associated with multiple Device's and multiple Users and as such this
	/// class is a duplication manager of sorts.
	/// </summary>
	public class Room : NevoBase
	{
		#region Member Variables
		protected List<Shortcut> _shortcuts;
		#endregion

		#region Construction

		public Room(Location location, User user)
			: base()
		{
			// Associating the user must come before AddDefaultDevices, because that method reads
			// this.Users and returns without creating devices when the room has no user yet.
			_init();
			//The first thing we do here is Associate the room with
			//the user.
			Associate(user);

			AddDefaultDevices();

			// Default shortcuts are created after the location link, and each new Shortcut reads
			// room.Store to find the default user, so the room must already be in a store.
			Associate(location);
            this.CreateDefaultShortcuts();
		}
        public Room(Location location, User user, string label, string icon, int order)

            : base()
        {
            _init();
            this.Order = order;
            this.Icon = icon;
            this.Label = label;
            //The first thing we do here is Associate the room with
            //the user.
            Associate(user);

            this.AddDefaultDevices();

            Associate(location);
            this.CreateDefaultShortcuts();
            // Guide settings are copied last, from the first other room of the location whose
            // settings pass HasValidGuideSettings; if no room qualifies, the empty settings from
            // _init stay.
            this.CopyDefaultGuideSettings(location);

        }
        
		public Room() : base()
		{
			_init();
		}

		void _init()
		{
            // -1 means no volume lock device was chosen; VolumeLockDevice then falls back to the
            // first TV with a code set, unless ADVL is true.
            VLRN = -1;
		    this.ChannelGuideSettings = new GuideSettings();
		}
		#endregion

		#region Association
		public bool Associate(Location location)
		{
			return (base.Associate(new IStorable[] { this, location }));
		}

		public bool Associate(User user)
		{
			return (base.Associate(new IStorable[] { this, user }));
		}

		public virtual bool Associate(Device device)
		{
			return (base.Associate(new IStorable[] { this, device }));
		}

		/// <summary>
		/// The device is linked to the room alone first, then a three-way room, device and user
		/// link is added, so one call leaves two association records.
		/// </summary>
		public bool Associate(Device device, User user) // obsolete, but still needed for backward compatibility
		{
			Associate(device);

            return (base.Associate(new IStorable[] { this, device, user }));
		}

		public bool Associate(Blaster blaster)
		{
			// A room holds at most one blaster, so any earlier blaster link is removed before the
			// new one is made.
			DisassociateBlasters();
			return (base.Associate(new IStorable[] { this, blaster }));
		}
		#endregion

		#region Deprecated Code
		/// <summary>
		/// Gets the array of Devices associated with this Room.
		/// </summary>
		/// <param name="user"></param>
		/// <returns></returns>
		public Device[] DevicesFor(User user) // obsolete, but still needed for backward compatibility
		{
			 var Ass = 
				base.Associated().OfType<Device>();

			return Ass.ToArray();
		}
		#endregion

		#region Properties
		/// <summary>
		/// The Blaster associated with this Room.
		/// </summary>
		[XmlIgnore]
		public Blaster Blaster
		{
			get
			{
				// Several blasters can only appear when links were made outside
				// Associate(Blaster); the getter then returns the first one found.
				var blasters = base.Associated().OfType<Blaster>().Distinct().ToArray();

				if (blasters != null && blasters.Count() > 0)
					return blasters[0];

				return null;
			}
			set
			{
				DisassociateBlasters();

				if (value != null)
					this.Associate(value);

			}
		}

        [XmlElement("Guide")]
        public GuideSettings ChannelGuideSettings { get; set; }

        [XmlIgnore]
        public Device ChanTuningDevice
        {
            get
            {
                // DTRN is resolved through the store, not through this room's devices, so it can
                // name a device that is no longer linked here; CheckStoredRNs clears it when that
                // device leaves the room.
                if (this.DTRN != -1)
                    return Store.GetObject(DTRN) as Device;

                return null;
            }
            set
            {
                if (value != null)
                    this.DTRN = value.RegistrationNumber;
                else
                    this.DTRN = -1;
            }
        }

		/// <summary>
		/// The Default Device is the Device that is shown when the Room is loaded.
		/// </summary>
		[XmlIgnore]
		public Device DefaultDevice
		{
			get
			{
				Device ret = null;

				// Both -1 and 0 mean no default device; a number that matches none of the room's
				// devices also gives null.
				if (this.LDRN == -1 ||
					this.LDRN == 0) 
					return ret;

				foreach (Device device in this.Devices)
				{
					if (device.RegistrationNumber == this.LDRN)
					{
						return device;
					}
				}

 				return ret;
			}
			set
			{
				if (value == null)
					LDRN = -1;
				else
					LDRN = value.RegistrationNumber;

				// The Selection event fires on every set, even when the value is unchanged, and it
				// ignores SuppressEvents, unlike the events raised from Notify.
				if (DeviceChanged != null)
				{
					Config.DebugWriteLine(" ************** Room.DeviceChanged event START **********************");
					DeviceChanged(Configuration.ChangeType.Selection, value);
					Config.DebugWriteLine(" ************** Room.DeviceChanged event END **********************");
				}
			}
		}

		/// <summary>
		/// The Shortcut the is Default. Basically the first Shortcut listed
		/// in the Shortcuts just under the button in the UI.
		/// </summary>
		[XmlIgnore]
		public Shortcut DefaultShortcut
		{
			get
			{
				// As with LDRN, both -1 and 0 mean no default shortcut.
				if (this.DSRN == -1 || DSRN == 0)
					return null;

				foreach (Shortcut sc in this.Shortcuts)
				{
					if (sc.RegistrationNumber == this.DSRN)
						return sc;
				}

				return null;
			}
			set
			{
				if (value == null)
					DSRN = -1;
				else
					DSRN = value.RegistrationNumber;
                if (RoomChanged != null)
                    RoomChanged(Configuration.ChangeType.Selection);
			}
		}

        /// <summary>
        /// The Array of Devices this Room Contains.
        /// </summary>
		[XmlIgnore]
		public Device[] Devices
		{
			get
			{
			    var dev = base.Associated().OfType<Device>().OrderBy(f => f.Order);
            
				return dev.ToArray();
			}
		}

        internal bool _dontShowIRBridgeError;
        [XmlIgnore]
        public bool DontShowIRBridgeError
        {
            get { return _dontShowIRBridgeError; }
            set { _dontShowIRBridgeError = value; ; }
        }

        /// <summary>
		/// Registration Number for the Default Shortcut. (-1 if none)
		/// </summary>
		[XmlElement("DSRN")]
		public int DSRN { get; set; }

        [XmlElement("DTRN")]
        public int DTRN { get; set; }

        [XmlIgnore]
        public bool HasValidGuideSettings
        {
            get
            {
                // Guide settings count as usable only with a non-empty country and a ServiceId
                // above zero; CopyDefaultGuideSettings uses this test to pick which room to copy
                // from.
                return (ChannelGuideSettings != null &&
                        !string.IsNullOrEmpty(ChannelGuideSettings.Country) &&
                        ChannelGuideSettings.ServiceId > 0);
            }
        }

		/// <summary>
		/// The name of the Icon that is depicted on the Room's Button.
		/// </summary>
		[XmlElement("Icon")]
		public string Icon { get; set; }

		/// <summary>
		/// The Registration Number of the last Device Displayed for
		/// this room.
		/// </summary>
		[XmlElement("LDRN")]
		public int LDRN { get; set; }

		/// <summary>
		/// The array of shortcuts this room contains.
		/// </summary>
		[XmlIgnore]
		public List<Shortcut> Shortcuts
		{
			get
			{
				// The list is rebuilt from the associations on every read, so adding to or
				// removing from it does not change the room.
				return System.Linq.Enumerable.ToList(base.Associated().OfType<Shortcut>().OrderBy(f => f.Order));
			}
		}

		[XmlIgnore]
		public string UCEConfiguration { get; set; }

		[XmlIgnore]
		public string UCEDeviceList { get; set; }

		[XmlIgnore]
		public string UCEFirmwareVersion { get; set; }

		/// <summary>
		/// Array of Users Associated with this Room.
		/// </summary>
		[XmlIgnore]
		public User[] Users
		{
			get
			{
				return base.Associated().OfType<User>().Distinct().ToArray();
			}
		}
        [XmlElement("ADVL")]
        public bool ADVL { get { return _useActiveDevieAsVolLock; } set { _useActiveDevieAsVolLock = value; } }
        internal bool _useActiveDevieAsVolLock = false;
		/// <summary>
		/// Registration Number of the Volume Lock Device. (-1 if none)
		/// </summary>
        [XmlElement("VLRN")]
        public int VLRN
        {
            get; set;
        }
		/// <summary>
		/// The Device that Controls the Volume Lock.
        /// The VolumeLockDevice is used when the Device for the volume button
        /// does not match the device currently being shown.
		/// </summary>
		[XmlIgnore]
		public Device VolumeLockDevice
		{
			get
			{
                Device ret = null;
                // With no explicit lock device and ADVL false, the first device of type "T" with a
                // code set is used, and null is returned when none exists. When ADVL is true and
                // VLRN is -1, the loop below finds nothing and null is returned.
                if (this.VLRN == -1 && ADVL == false)
                {
                    ret = this.Devices.FirstOrDefault(f => !string.IsNullOrEmpty(f.CodeSet) && f.DeviceType.Equals("T"));
                    return ret;
                }

                foreach(Device d in this.Devices)
                {
                    if (d.RegistrationNumber == this.VLRN)
                        return d;
                }

				return ret;
			}
			set
			{
                // Setting null turns on active-device volume lock (ADVL true) instead of only
                // clearing the choice, and CheckVolLock then leaves VLRN unset.
                if (null == value)
                {
                    //set the Device Id to undefined
                    VLRN = -1;
                    _useActiveDevieAsVolLock = true;
                }
                else
                {
                    ADVL = false;
                    VLRN = value.RegistrationNumber;
                }
			}
		}
		#endregion

        #region Default Devices
        private void AddDefaultDevices()
        {
            // Default devices are made only when the room is already in a store and has a user;
            // otherwise the room stays empty.
            if (false == InStore())
                return;

            var users = this.Users;
            if (users == null || users.Count() == 0)
                return;

            var oldSuppress = SuppressEvents;
            int order = 0;

            // Events are suppressed while the four placeholder devices are created, so the
            // interface gets no Add notice for each one. The earlier setting is put back
            // afterwards rather than forced to false.
            SuppressEvents = true;

            Device d0 = new Device(this, users[0]);
            d0.DeviceType = "T";
            d0.Label = StringResourcesManager.GetResourceString("DefaultDevice_TV");
            d0.IsGhostedDevice = true;
            d0.Order = order++;

            Device d1 = new Device(this, users[0]);
            d1.DeviceType = "C";
            d1.Label = StringResourcesManager.GetResourceString("DefaultDevice_STB");
            d1.IsGhostedDevice = true;
            d1.Order = order++;

            Device d2 = new Device(this, users[0]);
            d2.DeviceType = "Y";
            d2.Label = StringResourcesManager.GetResourceString("DefaultDevice_Playback");
            d2.IsGhostedDevice = true;
            d2.Order = order++;

            Device d3 = new Device(this, users[0]);
            d3.DeviceType = "R";
            d3.Label = StringResourcesManager.GetResourceString("DefaultDevice_Audio");
            d3.IsGhostedDevice = true;
            d3.Order = order++;

            // Every placeholder device is made for the first user, and each further user is linked
            // here, so with three users each device gets two extra links.
            for(int i = 1; i < users.Count(); i++)
            {
                d0.Associate(this, users[i]);
                d1.Associate(this, users[i]);
                d2.Associate(this, users[i]);
                d3.Associate(this, users[i]);
            }

            // DefaultDevice is set while events are still suppressed, but its setter raises
            // DeviceChanged regardless.
            this.DefaultDevice = d0;
            SuppressEvents = oldSuppress;

        }
        #endregion
        #region Envent / Delegate
        public delegate void RoomDelegate(Configuration.ChangeType change);
        public event RoomDelegate RoomChanged;

        public delegate void DeviceDelegate(Configuration.ChangeType change, Device device);
        public event DeviceDelegate DeviceChanged;

        public delegate void ShortcutDelegate(Configuration.ChangeType change, Shortcut device);
        public event ShortcutDelegate ShortcutChanged;
        #endregion

		#region Private methods

        /// <summary>
        /// This runs when a device leaves the room. It clears any stored number (volume lock, last
        /// shown device, tuning device) that pointed at that device, so none of them dangles.
        /// </summary>
        private void CheckStoredRNs(int rn)
        {
            if (this.VLRN == rn)
                this.VLRN = -1;
            if (this.LDRN == rn)
                this.LDRN = -1;
            if (this.DTRN == rn)
                this.DTRN = -1;
        }

        private void CheckVolLock()
        {
            if (this.VLRN == -1)
            {
                // The type test ignores case here, while VolumeLockDevice's fallback compares "T"
                // exactly.
                Device dev = Devices.Where(s => !String.IsNullOrEmpty(s.CodeSet) && String.Compare(s.DeviceType, "T", StringComparison.InvariantCultureIgnoreCase) == 0).FirstOrDefault();
                if (dev != null && _useActiveDevieAsVolLock == false)
                {
                    if (String.Compare(dev.DeviceType, "T", StringComparison.InvariantCultureIgnoreCase) == 0)
                        this.VolumeLockDevice = dev;
                }
            }
        }

        private void CopyDefaultGuideSettings(Location location)
        {
            if (location != null)
            {
                foreach (Room room in location.Rooms)
                {
                    if (room != this && room.HasValidGuideSettings == true)
                    {
                        // The settings are cloned so that later edits in this room do not change
                        // the source room's settings.
                        this.ChannelGuideSettings = room.ChannelGuideSettings.Clone();
                        break;
                    }
                }
            }
        }

        private void CreateDefaultShortcuts()
        {
            string[] list = {"DefaultShortcut_AllOff",
                             "DefaultShortcut_PlayGame",
                             "DefaultShortcut_WatchTV",
                             "DefaultShortcut_WatchMovie"};

            int sortOrder = 0;

            // _shortcuts only keeps the ones made here; the Shortcuts property reads the
            // associations instead. Order runs 0 to 3 in list order, although Shortcut.Associate
            // also sets Order.
            _shortcuts = new List<Shortcut>();
            foreach (string name in list)
            {
                Shortcut tmpShortcut = new Shortcut(this);
                tmpShortcut.Label = StringResourcesManager.GetResourceString(name);
                tmpShortcut.Order = sortOrder++;
                _shortcuts.Add(tmpShortcut);
            }
        }

		/// <summary>
		/// Remove all Blaster associates from this Room.
		/// </summary>
		public void DisassociateBlasters()
		{
			var blasters = from f in base.Associated().OfType<Blaster>().Distinct() select f;

			foreach (Blaster blaster in blasters)
			{
                // The pair order is blaster then room, the reverse of the order Associate uses.
                Disassociate(new IStorable[] { blaster, this });
			}
		}
        /// <summary>
        /// Checks to make sure a device is associated with this room.
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public bool HasDevice(Device device)
        {
            if (device == null)
                return false;

            return this.Devices.OfType<Device>().Contains(device);
        }

		/// <summary>
		/// Check to make sure we have at least one non-Ghosted device.
		/// </summary>
		/// <returns>Returns TRUE if there is at least 1 non-Ghosted device.</returns>
        public bool HasValidDevices()
        {
            bool validDevicesPresent = false;
            Device[] devices = Devices;
            if (devices != null && devices.Length > 0)
            {
                try
                {
					Device d1 = this.Devices.Where(d => d.IsGhostedDevice == false).FirstOrDefault();
					if (d1 != null)
					{
						// at least we have one non-Ghosted device
						validDevicesPresent = true;
					}
                }
                catch (Exception ex)
                {
                    Config.DebugWriteLine(ex.ToString());
                }
            }

            return validDevicesPresent;
        }

		/// <summary>
		/// Handles the notification of changes made to this Room and its
		/// related Objects.
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		public override bool Notify(NotifyParams p)
		{
			switch (p.Event)
			{
				case NotifyEvent.Associate:
                    // A two-item link that involves a blaster clears any blaster the room already
                    // has, which keeps one blaster per room even when the link starts from the
                    // other side.
                    if (p.Asoc != null && p.Asoc.Length == 2)
                    {
                        var a = p.Asoc.OfType<Blaster>().ToArray();
                        if (a != null && a.Count() > 0)
                            if (this.Blaster != null)
                                DisassociateBlasters();
                    }
                    if (AssociateTypesAreExactly(new Type[] {typeof(Room), typeof(Device)}, p))
                    {
                        CheckVolLock();
                        return true;
                    }
					return true;

				case NotifyEvent.Disassociate:
					// if the device that was selected as Default was disassociated
					// then we need to get rid of the DeviceRegistrationNumber.
                    if (AssociateTypesAreExactly(new Type[] { typeof(Device), typeof(Room) }, p))
                    {
                        Device device = p.Asoc.OfType<Device>().FirstOrDefault();
                        // The result of FirstOrDefault is used without a null check; the exact
                        // type match above is what ensures a device is present.
                        CheckStoredRNs(device.RegistrationNumber);
                    }

                    if (AssociateTypesAreExactly(new Type[] { typeof(Shortcut), typeof(Room) }, p))
                    {
                        Shortcut shortcut = p.Asoc.OfType<Shortcut>().FirstOrDefault();
                        if (DSRN == shortcut.RegistrationNumber)
                        {
                            DSRN = -1;
                        }
                    }
					break;
				default:
					// do nothing
					break;
			}

			//////////////////////////////////////////////////////////////////
			////// store events

			switch (p.Event)
			{
				// Remove, Associated and Update events reach the interface only when
				// SuppressEvents is false and a handler is attached.
				case NotifyEvent.Remove:
				{
                    if (!SuppressEvents && p.From is Device && DeviceChanged != null)
                        DeviceChanged(Configuration.ChangeType.Remove, (Device)p.From);
                    if (!SuppressEvents && p.From is Shortcut && ShortcutChanged != null)
                        ShortcutChanged(Configuration.ChangeType.Remove, (Shortcut)p.From);

				}
				break;

				case NotifyEvent.Associated:
                    if (AssociateTypesAreExactly(new Type[] { typeof(Room), typeof(Device) }, p))
                    {
                        CheckVolLock();
                    }

					if (!SuppressEvents && RoomChanged != null && 
						AssociateTypesAreExactly(new Type[] { typeof(Room), typeof(Shortcut) }, p))
					{
						// Adding a shortcut to the room is reported to the room listener as
						// ChangeType.Remove, the same value used for Disassociated below.
						RoomChanged(Configuration.ChangeType.Remove);
					}

                    if (!SuppressEvents && p.From is Device && DeviceChanged != null)
                    {
                        DeviceChanged(Configuration.ChangeType.Add, (Device)p.From);
                    }
					break;

				case NotifyEvent.Disassociated:
					if (!SuppressEvents && RoomChanged != null &&
						AssociateTypesAreExactly(new Type[] { typeof(Room), typeof(Shortcut) }, p))
					{
						RoomChanged(Configuration.ChangeType.Remove);
					}
					break;

				case NotifyEvent.Update:
					{
                        // Every update re-checks the volume lock, so a TV that gains a code set
                        // can become the lock device.
                        CheckVolLock();

                        if (!SuppressEvents && p.From is Shortcut && ShortcutChanged != null)
                            ShortcutChanged(Configuration.ChangeType.Modify, (Shortcut)p.From);

                        if (!SuppressEvents && p.From is Device && DeviceChanged != null)
							DeviceChanged(Configuration.ChangeType.Modify, (Device)p.From);
					}
					break;
			}

			return (true);
		}

		#endregion
	}
}
