/*
 * Keeps the app's settings in memory and persists them as one XML document through XmlSerializer.
 * AppSettings maps string keys to AppSettingItem entries. Its typed properties read through
 * GetSetting, which inserts the given default on a miss, and write through the string indexer,
 * which creates or retypes an entry and sets the dirty flag. InitAppSettings must run before
 * Instance is used: it loads the file, or builds and saves a default set, and records the path
 * that the parameterless Save writes to. AppSettingItem converts each value to text and back
 * according to its Type, and RoomSettings keeps a list that links rooms to default devices.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

using Android.Content.PM;

using com.fentetro.nevo.render;

using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls;
using static FENTETRO.Nevo.Controls.Theme;
using FENTETRO.Nevo.EPG;
using FENTETRO.Nevo.ObjectStore;
using FENTETRO.Nevo.Utils;
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo
{
    /// <summary>
    /// Process-wide settings stored as a typed key/value list plus per-room defaults, serialised to
    /// one XML file; the instance exists only after InitAppSettings.
    /// </summary>
    [XmlRoot("AppSettings")]
    public class AppSettings
    {
        #region Fields

        /// <summary>
        /// Holds the default room's registration number. SetDefaultRoom and Reset store -1 when
        /// there is none, and GetDefaultRoom reads it back.
        /// </summary>
        public const string DefaultRoomKey = "DefaultRoomKey";
        public const string LastUsageReportUtcKey = "LastUsageReportUtc";
        /// <summary>
        /// These constants are both dictionary keys and the Key text saved in the file. If one is
        /// renamed, a value saved under the old text is no longer found, and the getter inserts its
        /// default under the new key.
        /// </summary>
        public const string SettingActiveWidget = "ActiveWidget";
        public const string SettingAutoBackup = "AutoBackup";
        public const string SettingDemoMode = "Demo";
        public const string SettingDeviceViewPortraitMode = "DeviceViewPortraitMode";
        public const string SettingHaptic = "Haptic";
        public const string SettingIsFirstTimeAppStart = "IsFirstTimeAppStart";
        public const string SettingLanguage = "Language";
        public const string SettingOrientationLock = "OrientationLock";
        public const string SettingOrientationMode = "OrientationMode";
        public const string SettingSoundOn = "SoundOn";
        public const string SettingStatusbar = "Statusbar";
        public const string SettingCurrentTab = "ActiveTab";
        public const string SettingChanFilter = "ActiveChanFilter";
        /// <summary>
        /// Assigned only in InitAppSettings; the Instance getter throws while it is still null.
        /// </summary>
        private static AppSettings _instance;
        /// <summary>
        /// Set by the indexer setter and by the room and default methods. Save checks this flag and
        /// clears it.
        /// </summary>
        private bool _isDirty;
        /// <summary>
        /// Empty until InitAppSettings assigns it. The parameterless Save always writes to this
        /// path.
        /// </summary>
        private string _filePath = String.Empty;
        /// <summary>
        /// Replaced through the RoomSettings property setter when a file is deserialised.
        /// </summary>
        private RoomSettings _roomSettings = new RoomSettings();
        /// <summary>
        /// Guards only the file write in Save(string); dictionary reads and writes happen outside
        /// this lock.
        /// </summary>
        private object _saveLock = new object();
        /// <summary>
        /// Keys are unique. The SettingItems setter rebuilds this dictionary from the array read
        /// from the file.
        /// </summary>
        private Dictionary<string, AppSettingItem> _settings = new Dictionary<string, AppSettingItem>();
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Private, so code outside the class gets an instance only through InitAppSettings, which
        /// either deserialises one or builds one here.
        /// </summary>
        private AppSettings()
        {
        }

        #endregion Constructors

        #region Properties

        [XmlIgnore]
        public bool AutoBackup
        {
            get
            {
                // GetSetting also inserts the default when the key is absent, so reading a
                // property can add an entry without marking the settings dirty.
                object result = GetSetting(SettingAutoBackup, true);

                // A missing value counts as true here.
                return (result == null) || ((bool)result);
            }

            set
            {
                this[SettingAutoBackup] = value;
            }
        }

        [XmlIgnore]
        public bool DemoMode
        {
            get
            {
                // AddDefaultSettings does not write this key, so the entry first appears with
                // false when this getter is read.
                object result = GetSetting(SettingDemoMode, false);

                return (result != null) ? (bool)result : false;
            }

            set
            {
                this[SettingDemoMode] = value;
            }
        }

        [XmlIgnore]
        public global::Config.DeviceViewPortraitMode DeviceViewInPortraitMode
        {
            get
            {
                // Kept as an int item because AppSettingItem has no enum type; FitToScreenHeight
                // is the fallback both on a miss and on a null value.
                object result = GetSetting(SettingDeviceViewPortraitMode, (int)global::Config.DeviceViewPortraitMode.FitToScreenHeight);

                if (result != null)
                {
                    return (global::Config.DeviceViewPortraitMode)result;
                }
                else
                {
                    return global::Config.DeviceViewPortraitMode.FitToScreenHeight;
                }
            }
            set
            {
                // only set if current mode is not equal to the new mode
                if (this.DeviceViewInPortraitMode != value)
                {
                    // The indexer marks the settings dirty; the value reaches disk only at the
                    // next Save.
                    this[SettingDeviceViewPortraitMode] = (int)value;

                    // Changing this mode redraws the active view immediately rather than waiting
                    // for the next update.
                    if (NevoSmart.Instance.ActiveView != null)
                    {
                        NevoSmart.Instance.ActiveView.UpdateView();
                    }
                }
            }
        }

        [XmlIgnore]
        public NevoTabControl.TabIndex CurrentSelectedTab
        {
            get
            {
                // Stored as an int with Room as the default; AddDefaultSettings and Reset never
                // write this key.
                object result = GetSetting(SettingCurrentTab, (int)NevoTabControl.TabIndex.Room);

                if (result != null)
                {
                    return (NevoTabControl.TabIndex)result;
                }
                else
                {
                    return NevoTabControl.TabIndex.Room;
                }
            }
            set
            {
                // only set if current mode is not equal to the new mode
                if (this.CurrentSelectedTab != value)
                {
                    // Because of the equality check above, setting the same tab again leaves the
                    // dirty flag untouched.
                    this[SettingCurrentTab] = (int)value;
                }
            }
        }

        [XmlIgnore]
        public ChannelFilter CurrentSelectedChanFilter
        {
            get
            {
                // Stored as an int with All as the default; like the tab, it is not part of the
                // default set.
                object result = GetSetting(SettingChanFilter, (int)ChannelFilter.All);

                if (result != null)
                {
                    return (ChannelFilter)result;
                }
                else
                {
                    return ChannelFilter.All;
                }
            }
            set
            {
                // only set if current mode is not equal to the new mode
                if (this.CurrentSelectedChanFilter != value)
                {
                    this[SettingChanFilter] = (int)value;
                }
            }
        }

        [XmlIgnore]
        public bool HapticOn
        {
            get
            {
                // A missing value reads as true, but AddDefaultSettings stores
                // SystemInfo.HasHaptic, so a device without haptics saves false.
                object result = GetSetting(SettingHaptic, true);

                return (result == null) || ((bool)result);
            }

            set
            {
                this[SettingHaptic] = value;
            }
        }

        public static AppSettings Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Any access before InitAppSettings ends here; the static field is never
                    // assigned lazily.
                    throw new NullReferenceException("AppSettins is not initialized yet!");
                }

                return _instance;
            }
        }

        [XmlIgnore]
        public bool IsFirstTimeAppStart
        {
            get
            {
                // AddDefaultSettings and Reset never write this key, so it stays true until
                // something stores false, and a Reset does not bring it back.
                object result = GetSetting(SettingIsFirstTimeAppStart, true);

                return (result == null) || ((bool)result);
            }

            set
            {
                this[SettingIsFirstTimeAppStart] = value;
            }
        }

        [XmlIgnore]
        public Languages Language
        {
            get
            {
                // Language is kept as an int, and English is both the inserted default and the
                // fallback for a null value.
                object result = GetSetting(SettingLanguage, (int)Languages.English);

                if (result != null)
                {
                    return (Languages)result;
                }

                return Languages.English;
            }

            set
            {
                this[SettingLanguage] = (int)value;
            }
        }

        [XmlIgnore]
        public long LastUsageReportUtc
        {
            get
            {
                // Declared as long so that the inserted default becomes a Long item. Unboxing with
                // the (long) cast below needs a boxed long, and a boxed int would throw
                // InvalidCastException.
                long defaultValue = 0;

                object result = GetSetting(LastUsageReportUtcKey, defaultValue);

                if (result != null)
                {
                    return (long)result;
                }
                else
                {
                    return 0;
                }
            }

            set
            {
                this[LastUsageReportUtcKey] = value;
            }
        }

        [XmlIgnore]
        public bool OrientationLock
        {
            get
            {
                // On a fresh instance this inserts false and returns false, so AddDefaultSettings
                // writing true passes the setter's inequality check and stores true.
                object result = GetSetting(SettingOrientationLock, false);

                // A missing value reads as true even though the default passed in is false.
                return (result == null) || ((bool)result);
            }

            set
            {
                // only set if current mode is not equal to the new mode
                if (this.OrientationLock != value)
                {
                    this[SettingOrientationLock] = value;
                }
            }
        }

        [XmlIgnore]
        public Orientation OrientationMode
        {
            get
            {
                int defaultOrientationMode = (int)Orientation.Portrait;

                object result = GetSetting(SettingOrientationMode, defaultOrientationMode);

                if (result != null)
                {
                    // Stored as an int because AppSettingItem has no enum type; SetSetting would
                    // reject an enum value.
                    return (Orientation)(int)result;
                }
                else
                {
                    return Orientation.Portrait;
                }
            }
            set
            {
                // only set if current mode is not equal to the new mode
                if (this.OrientationMode != value)
                {
                    this[SettingOrientationMode] = (int)value;
                }
            }
        }

        /// <summary>
        /// Saved under the RoomItems element; deserialisation assigns a new RoomSettings in place
        /// of the one from the field initialiser.
        /// </summary>
        [XmlElement("RoomItems")]
        public RoomSettings RoomSettings
        {
            get
            {
                return _roomSettings;
            }
            set
            {
                _roomSettings = value;
            }
        }

        /// <summary>
        /// Serialised form of the dictionary; the getter returns a copy, so changes to the array do
        /// not reach the settings.
        /// </summary>
        [XmlArray("Items")]
        public AppSettingItem[] SettingItems
        {
            get
            {
                if (_settings == null)
                {
                    _settings = new Dictionary<string, AppSettingItem>();
                }

                // Items are written in the dictionary's enumeration order, so the file order is
                // not a contract.
                return _settings.Values.ToArray<AppSettingItem>();
            }
            set
            {
                // Any entries held before this assignment are discarded, not merged.
                _settings = new Dictionary<string, AppSettingItem>();

                if (value != null)
                {
                    foreach (AppSettingItem item in value)
                    {
                        // Null items from the array are skipped.
                        if (item != null)
                        {
                            // On duplicate keys the first item wins and later ones are dropped.
                            if (!_settings.ContainsKey(item.Key))
                            {
                                _settings.Add(item.Key, item);

                                Debug.DebugWriteLine("Adding item: " + item.Key + " - " + item.Value);
                            }
                            else
                            {
                                Debug.DebugWriteLine("Adding duplicated item: " + item.Key + " - " + item.Value);
                            }
                        }
                    }
                }
            }
        }

        [XmlIgnore]
        public bool SoundOn
        {
            get
            {
                // A missing value counts as sound on, the same value that AddDefaultSettings
                // writes.
                object result = GetSetting(SettingSoundOn, true);

                return (result == null) || ((bool)result);
            }

            set
            {
                this[SettingSoundOn] = value;
            }
        }

        [XmlIgnore]
        public object this[string key]
        {
            // Unlike GetSetting, this returns null for a missing key and adds nothing.
            get
            {
                object result = null;

                AppSettingItem item = null;

                // A null or empty key returns null without looking up the dictionary.
                if (!String.IsNullOrEmpty(key) && _settings.TryGetValue(key, out item))
                {
                    result = item.Setting;
                }

                return result;
            }
            // Null or empty keys are silently ignored.
            set
            {
                AppSettingItem item = null;
                // When the key is new, the value's type is not checked. The constructor ignores
                // SetSetting's result, so an unsupported value is stored as a None item holding
                // null.
                if (!String.IsNullOrEmpty(key))
                {
                    // if the key is existing in the dictionary, then set the new value to the setting
                    if (_settings.TryGetValue(key, out item) && (item != null))
                    {
                        // Retyping an existing key is allowed; only a value of an unsupported type
                        // throws.
                        if (!item.SetSetting(value))
                        {
                            throw new ArgumentException("Invalid data type for settings");
                        }

                        // The flag is set even when the new value equals the old one, so the next
                        // Save writes the file.
                        _isDirty = true;
                    }
                    else    // init the setting object with the specified value and add it to dictionary
                    {
                        item = new AppSettingItem(key, value);
                        _settings.Add(key, item);

                        _isDirty = true;
                    }
                }
            }
        }

        [XmlIgnore]
        public int HomeScreenWidget
        {
            get
            {
                // Stored as an int, with -1 both as the inserted default and as the fallback for a
                // null value.
                object result = GetSetting(SettingActiveWidget, -1);

                return result == null ? -1 : (int)result;
            }
            set
            {
                this[SettingActiveWidget] = value;
            }
        }

        [XmlIgnore]
        public bool StatusBarOn
        {
            get
            {
                // Defaults to on, both when the key is missing and in AddDefaultSettings.
                object result = GetSetting(SettingStatusbar, true);

                return ((result == null) || ((bool)result));
            }

            set
            {
                this[SettingStatusbar] = value;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Writing every default through the setters marks the settings dirty so the first Save
        /// writes them.
        /// </summary>
        private void AddDefaultSettings()
        {
            // Each default goes through its property setter. The setters with an equality check
            // skip a value that GetSetting has just inserted, but the indexer-based setters always
            // mark the settings dirty.
            this.OrientationLock = true;

            // default orientation
            if (DeviceOrientationHelper.GetDeviceOrientation() == ScreenOrientation.Portrait)
            {
                this.OrientationMode = Orientation.Portrait;
            }
            else
            {
                this.OrientationMode = Orientation.Landscape;
            }

            this.AutoBackup = true;

            // Depends on the device, unlike the other defaults, which are constants.
            this.HapticOn = SystemInfo.HasHaptic;

            this.Language = Languages.English;

            this.SoundOn = true;

            // On a fresh instance the getter has already inserted FitToScreenHeight, so this
            // setter sees equal values, writes nothing and does not call UpdateView.
            this.DeviceViewInPortraitMode = global::Config.DeviceViewPortraitMode.FitToScreenHeight;

            // The int literal converts to long through the property's type, so the item is created
            // as a Long.
            this.LastUsageReportUtc = 0;

            // The setter goes straight to the indexer, so -1 is stored and the settings are marked
            // dirty even if the value was already -1.
            this.HomeScreenWidget = -1;

            this.StatusBarOn = true;
        }

        /// <summary>
        /// Returns null on any read or parse failure, which makes InitAppSettings start over with
        /// defaults.
        /// </summary>
        private static AppSettings Load(string FullPath)
        {
            AppSettings appSettings = null;
            try
            {
                // FileMode.Open throws if the file vanished after InitAppSettings checked it; the
                // catch turns that into a null result.
                using (FileStream fs = new FileStream(FullPath, FileMode.Open))
                {
                    // Deserialisation runs the SettingItems and RoomSettings setters and each
                    // item's Value setter, so values are parsed here.
                    appSettings = (AppSettings)(new XmlSerializer(typeof(AppSettings)).Deserialize(fs));
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }

            return appSettings;
        }

        /// <summary>
        /// A room with no entry, or with -1, yields null without calling FindDevice; any exception
        /// from the lookup is logged and also yields null.
        /// </summary>
        public FENTETRO.Nevo.Config.Device GetDefaultDevice(Configuration config, int roomId)
        {
            int deviceId = -1;
            FENTETRO.Nevo.Config.Device device = null;

            // Returns -1 when the room has no entry in the list.
            deviceId = _roomSettings.GetDefaultDevice(roomId);

            if (deviceId != -1)
            {
                try
                {
                    device = config.FindDevice(deviceId);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }
            Debug.DebugWriteLine(" ------------ Get DefaultDevice: " + roomId + " - " + (device != null ? device.Label : "NULL"));

            return device;
        }

        public FENTETRO.Nevo.Config.Room GetDefaultRoom(Configuration config)
        {
            int roomId = -1;
            FENTETRO.Nevo.Config.Room room = null;

            // -1 is stored as the default, so with no saved room the lookup is still tried with
            // -1.
            object result = GetSetting(AppSettings.DefaultRoomKey, roomId);

            if (result != null)
            {
                try
                {
                    // Any exception, from the unboxing cast or from FindRoom, is logged, and the
                    // method returns null.
                    room = config.FindRoom((int)result);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }

            Debug.DebugWriteLine(" ------------ Get DefaultRoom: " + (room != null ? room.Label : "NULL"));

            return room;
        }

        /// <summary>
        /// Returns the default only when the key is missing or empty. An existing item whose text
        /// failed to parse returns null, which is why the property getters still test for null.
        /// </summary>
        public object GetSetting(string key, object defaultValue)
        {
            object result = defaultValue;

            // With a null or empty key the default is returned and nothing is stored.
            if (!String.IsNullOrEmpty(key))
            {
                AppSettingItem item;
                if (_settings.TryGetValue(key, out item))
                {
                    result = item.Setting;
                }
                else
                {
                    // The inserted default does not set the dirty flag, so it is written only when
                    // some other change causes a save.
                    item = new AppSettingItem(key, defaultValue);
                    _settings.Add(key, item);
                }
            }

            return result;
        }

        /// <summary>
        /// A missing or unreadable file is replaced by a fresh default file at the same path.
        /// </summary>
        public static void InitAppSettings(string path)
        {
            // When the file is missing, the instance stays as whatever an earlier call left. A
            // repeat call with no file therefore keeps the old instance and only updates its path.
            if (File.Exists(path))
            {
                // A failed load returns null and falls through to the default branch, which
                // overwrites the unreadable file.
                _instance = Load(path);
            }

            if (_instance == null)
            {
                _instance = new AppSettings();
                _instance._filePath = path;

                _instance.AddDefaultSettings();

                // AddDefaultSettings has set the dirty flag, so this Save writes the file.
                _instance.Save();
            }
            else
            {
                // The path is not serialised, so a loaded instance must be given it again.
                _instance._filePath = path;
            }
        }


        /// <summary>
        /// Removes the room's entry, if any, and marks the settings dirty; nothing is saved until
        /// Save is called.
        /// </summary>
        public void RemoveRoom(int roomId)
        {
            _roomSettings.Remove(roomId);

            _isDirty = true;
        }

        /// <summary>
        /// Clears all room entries and the default room, then re-applies the default set. Other
        /// keys, such as DemoMode, the first-start flag and the selected tab, keep their values.
        /// </summary>
        public void Reset()
        {
            _roomSettings.RemoveAll();
            this[DefaultRoomKey] = -1;

            AddDefaultSettings();

            // Setting the flag here makes the following Save write the file however the setters
            // above behaved.
            _isDirty = true;

            // Saves right away, unlike the other mutators, which wait for a caller to call Save.
            Save();
        }

        /// <summary>
        /// The dirty flag is cleared before writing, so a failed write is not retried by the next
        /// Save.
        /// </summary>
        public bool Save()
        {
            // When nothing has changed, the call reports success without touching the file.
            if (_isDirty)
            {
                _isDirty = false;

                return Save(_filePath);
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Writes with FileMode.Create, truncating the file; the lock keeps two saves from
        /// interleaving.
        /// </summary>
        public bool Save(string path)
        {
            // Stays false if opening or serialising throws; the exception is only logged. This
            // overload never reads or changes _isDirty or _filePath.
            bool result = false;

            int startTicks = Environment.TickCount;

            Debug.WriteLine(" ------------ Saving App Settings -----------------");

            lock (_saveLock)
            {
                try
                {
                    // FileShare.None gives this stream exclusive access while the file is written.
                    using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        new XmlSerializer(typeof(AppSettings)).Serialize(fs, this);
                        // Set only after Serialize returns, so a partial write still reports
                        // false.
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }

            // Math.Abs covers the TickCount wrap-around between the two reads.
            Debug.DebugWriteLine(" ------------ Saving App Settings : " + (Math.Abs(Environment.TickCount - startTicks).ToString()) + "ms - " + result.ToString());

            return result;
        }

        /// <summary>
        /// Records the default device for the room and marks the settings dirty without saving.
        /// </summary>
        public void SetDefaultDevice(int roomId, FENTETRO.Nevo.Config.Device device)
        {
            int deviceId = -1;
            if (device != null)
            {
                // A null device is stored as -1, which GetDefaultDevice treats as no default.
                deviceId = device.RegistrationNumber;
            }

            // Updates the room's existing entry or adds a new one.
            _roomSettings.SetRoomSetting(roomId, deviceId);

            _isDirty = true;

            Debug.DebugWriteLine(" ------------ Set DefaultDevice: " + deviceId);
        }

        public void SetDefaultRoom(FENTETRO.Nevo.Config.Room room)
        {
            if (room != null)
            {
                // Stores the room's registration number under DefaultRoomKey, replacing any
                // earlier value.
                this[DefaultRoomKey] = room.RegistrationNumber;
            }
            else
            {
                this[DefaultRoomKey] = -1;
            }

            _isDirty = true;

            // Reads back through the indexer, so the log shows the stored value.
            Debug.DebugWriteLine(" ------------ Set DefaultRoom: " + this[DefaultRoomKey]);
        }

        #endregion Methods
    }

    /// <summary>
    /// Each value is held as an object and written as text, with Type saying how to parse it back.
    /// </summary>
    [XmlRoot("AppSettings")]
    public class AppSettingItem
    {
        /// <summary>
        /// Booleans are written as these single letters instead of the framework's true and false
        /// text.
        /// </summary>
        private const string False = "F";
        private const string True = "T";
        /// <summary>
        /// Holds a value whose runtime type matches Type, or null when the value was unsupported or
        /// could not be parsed.
        /// </summary>
        private object _data;

        /// <summary>
        /// SetSetting's return value is ignored, so an unsupported value gives an item with Type
        /// None and null data.
        /// </summary>
        public AppSettingItem(string key, object val)
        {
            Key = key;
            SetSetting(val);
        }

        /// <summary>
        /// Parameterless constructor used when the item is created from the file; Key, Type and
        /// Value are then filled in by the property setters.
        /// </summary>
        public AppSettingItem()
        {
        }

        [XmlElement("Key")]
        public string Key { get; set; }

        /// <summary>
        /// Read-only; the value changes only through SetSetting or through the Value setter during
        /// deserialisation.
        /// </summary>
        [XmlIgnore]
        public object Setting { get { return _data; } }

        [XmlElement("Type")]
        public AppSettingType Type { get; set; }

        /// <summary>
        /// The Value text depends on Type, so Type must be deserialised before Value for it to
        /// parse correctly.
        /// </summary>
        [XmlElement("Value")]
        public string Value { get { return GetDataString(); } set { SetData(value); } }

        private string GetDataString()
        {
            // Remains null when the data is null, when it does not match Type, or when Type is
            // None, because no case handles None.
            string val = null;
            var nullableData = _data;
            if (nullableData != null)
            {
                try
                {
                    switch (Type)
                    {
                        case AppSettingType.Binary:
                            var data = nullableData as byte[];
                            if (data != null)
                            {
                                // Binary data is stored as Base64 text.
                                val = Convert.ToBase64String(data);
                            }
                            break;

                        case AppSettingType.Boolean:
                            if (nullableData is bool)
                            {
                                // Booleans are written as the single letters held in True and
                                // False.
                                val = (bool)(nullableData) ? True : False;
                            }
                            break;

                        case AppSettingType.Float:
                            if (nullableData is float)
                            {
                                // Float and double text uses the current culture, so a file
                                // written under one culture may fail to parse under another and
                                // read back as null.
                                val = ((float)nullableData).ToString();
                            }
                            break;

                        case AppSettingType.Double:
                            if (nullableData is double)
                            {
                                val = ((double)nullableData).ToString();
                            }
                            break;

                        case AppSettingType.Integer:
                            if (nullableData is Int32)
                            {
                                val = ((int)nullableData).ToString();
                            }
                            break;

                        case AppSettingType.Long:
                            if (nullableData is long)
                            {
                                val = ((long)nullableData).ToString();
                            }
                            break;

                        case AppSettingType.String:
                            // The as cast gives null if the data is not a string.
                            val = nullableData as string;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }

            return val;
        }

        private void SetData(string val)
        {
            // Cleared first, so any parse failure below leaves the item holding null.
            _data = null;

            try
            {
                switch (Type)
                {
                    case AppSettingType.Binary:
                        byte[] byteArray = null;
                        // Empty or null text leaves null for a Binary item instead of an empty
                        // array.
                        if (!String.IsNullOrEmpty(val))
                        {
                            // Invalid Base64 throws before the assignment; the catch logs it and
                            // the data stays null.
                            byteArray = Convert.FromBase64String(val);
                            _data = byteArray;
                        }
                        break;

                    case AppSettingType.Boolean:
                        // Any text other than the True letter reads as false.
                        _data = val == True;
                        break;

                    case AppSettingType.Float:
                        float floatValue = 0;
                        // On failure TryParse returns false and the data stays null, not 0.
                        if (float.TryParse(val, out floatValue))
                        {
                            _data = floatValue;
                        }
                        break;

                    case AppSettingType.Double:
                        double doubleValue = 0;
                        if (double.TryParse(val, out doubleValue))
                        {
                            _data = doubleValue;
                        }
                        break;

                    case AppSettingType.Integer:
                        int intValue = 0;
                        if (Int32.TryParse(val, out intValue))
                        {
                            _data = intValue;
                        }
                        break;

                    case AppSettingType.Long:
                        long longValue = 0;
                        if (long.TryParse(val, out longValue))
                        {
                            _data = longValue;
                        }
                        break;

                    case AppSettingType.String:
                        // A String item keeps the text as given, including null.
                        _data = val;
                        break;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Returns false for any type not listed, such as a short, a decimal or a boxed enum. The
        /// caller must convert enums to int first, as the AppSettings properties do.
        /// </summary>
        public bool SetSetting(object data)
        {
            bool result = true;
            // Type is reset first so an unsupported value leaves a None item with null data.
            Type = AppSettingType.None;

            // Assigned before the type checks and cleared again only in the unsupported branch.
            _data = data;

            if (data is byte[])
            {
                this.Type = AppSettingType.Binary;
            }
            else if (data is int)
            {
                this.Type = AppSettingType.Integer;
            }
            else if (data is long)
            {
                this.Type = AppSettingType.Long;
            }
            else if (data is double)
            {
                this.Type = AppSettingType.Double;
            }
            else if (data is float)
            {
                this.Type = AppSettingType.Float;
            }
            else if (data is string)
            {
                this.Type = AppSettingType.String;
            }
            else if (data is bool)
            {
                this.Type = AppSettingType.Boolean;
            }
            else
            {
                _data = null;
                result = false;
            }

            return result;
        }
    }

    /// <summary>
    /// Links a room's registration number to its default device's; -1 means unset.
    /// </summary>
    [XmlRoot("RoomSettingItem")]
    public class RoomSettingItem
    {
        #region Fields

        /// <summary>
        /// -1 is the field initialiser's value, so an entry read from a file without DeviceRN reads
        /// as having no default device.
        /// </summary>
        private int _deviceId = -1;
        private int _roomId = -1;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Used by RoomSettings.SetRoomSetting to add a room that has no entry yet.
        /// </summary>
        public RoomSettingItem(int roomId, int deviceId)
        {
            _roomId = roomId;
            _deviceId = deviceId;
        }

        /// <summary>
        /// Parameterless constructor used when entries are read from the file.
        /// </summary>
        public RoomSettingItem()
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Saved as the DeviceRN element; GetDefaultDevice returns this number.
        /// </summary>
        [XmlElement("DeviceRN")]
        public int DefaultDevice
        {
            set
            {
                _deviceId = value;
            }

            get
            {
                return _deviceId;
            }
        }

        /// <summary>
        /// Saved as the RoomRN element; this is the number that each RoomSettings lookup matches
        /// on.
        /// </summary>
        [XmlElement("RoomRN")]
        public int RegistrationNumber
        {
            set
            {
                _roomId = value;
            }

            get
            {
                return _roomId;
            }
        }

        #endregion Properties
    }

    /// <summary>
    /// Keeps the room-to-default-device list that AppSettings serialises under RoomItems. Each
    /// method finds entries by a linear search on the room number.
    /// </summary>
    [XmlRoot("RoomSettings")]
    public class RoomSettings
    {
        #region Fields

        /// <summary>
        /// Entries are added only through SetRoomSetting or the Rooms setter.
        /// </summary>
        private List<RoomSettingItem> _roomsSettings = new List<RoomSettingItem>();

        #endregion Fields

        #region Constructors

        public RoomSettings()
        {
        }

        #endregion Constructors

        #region Properties

        [XmlArray("Rooms")]
        public RoomSettingItem[] Rooms
        {
            set
            {
                if (value != null)
                {
                    // Copies the array, so the deserialised array is not shared with the list.
                    _roomsSettings = new List<RoomSettingItem>(value);
                }
                else
                {
                    // A null assignment empties the existing list instead of replacing it.
                    _roomsSettings.Clear();
                }
            }

            get
            {
                // The array is new, but its items are the same objects as in the list, so changing
                // an item's properties through the array changes the stored entry.
                return _roomsSettings.ToArray();
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns -1 when the room has no entry, and otherwise the stored device number, which may
        /// itself be -1.
        /// </summary>
        public int GetDefaultDevice(int roomId)
        {
            int deviceId = -1;

            // Takes the first entry for the room; SetRoomSetting keeps only one per room, but a
            // file holding duplicates would hide the later ones.
            RoomSettingItem setting = _roomsSettings.Where(r => r.RegistrationNumber == roomId).FirstOrDefault();

            if (setting != null)
            {
                deviceId = setting.DefaultDevice;
            }

            return deviceId;
        }

        /// <summary>
        /// Removes only the first entry that matches the room; an unknown room is ignored.
        /// </summary>
        public void Remove(int roomId)
        {
            RoomSettingItem setting = _roomsSettings.Where(r => r.RegistrationNumber == roomId).FirstOrDefault();

            if (setting != null)
            {
                _roomsSettings.Remove(setting);
            }
        }

        /// <summary>
        /// Empties the list; Reset uses this to drop every room default.
        /// </summary>
        public void RemoveAll()
        {
            _roomsSettings.Clear();
        }

        public void SetRoomSetting(int roomId, int deviceId)
        {
            // Keeps at most one entry per room: an existing entry is updated rather than a second
            // one added.
            RoomSettingItem setting = _roomsSettings.Where(r => r.RegistrationNumber == roomId).FirstOrDefault();

            if (setting != null)
            {
                // The entry is updated in place, so any array earlier returned by Rooms sees the
                // new device number.
                setting.DefaultDevice = deviceId;
            }
            else
            {
                setting = new RoomSettingItem(roomId, deviceId);

                _roomsSettings.Add(setting);
            }
        }

        #endregion Methods
    }
}
