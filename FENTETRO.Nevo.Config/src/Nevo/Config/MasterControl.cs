/*
 * Acts as a single shared service that answers key-mapping and codeset questions for blaster
 * variants and turns recorded key presses into shortcuts. Key maps are loaded per variant through
 * Serializer and cached in a locked dictionary. Codeset binaries are looked up in the
 * Configuration and cached under a combined variant-and-codeset key. Configuration must be
 * assigned before any codeset, device or key-log member is used, because those members read it
 * directly. Recording saves a start time and enables the key log, then keeps the logged events
 * between start and stop before clearing the log and restoring its earlier enabled state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENTETRO.Nevo.ObjectStore;

namespace FENTETRO.Nevo.Config
{
    public class MasterControl : Interfaces.IMasterControl
    {
        /// <summary>
        /// Created on the first read of Instance and reused for the rest of the process.
        /// </summary>
        private static MasterControl instance = null;
        private Configuration config;
        /// <summary>
        /// Name passed to Serializer when the constructor loads the setup map key chart.
        /// </summary>
        private const string SetupMapKeyMapFile = "SetupMapKeyChart";

        /// <summary>
        /// Lookup cache for GetCodeset, keyed by MakeCodesetKey; InvalidateCodeset is the only
        /// member that drops a single entry.
        /// </summary>
        private Dictionary<string, BlasterBinary> binaries = new Dictionary<string, BlasterBinary>();

        // map caching
        private Dictionary<BlasterVariant, KeyMap> Maps = new Dictionary<BlasterVariant, KeyMap>();
        /// <summary>
        /// HasVolumeKeys requires both this key number and VolumeUpKeyCode to be valid in the
        /// device's codeset.
        /// </summary>
        private const int VolumeDownKeyCode = 7;
        private const int VolumeUpKeyCode = 6;

        public Configuration Configuration
        {
            get
            {
                return config;
            }
            set
            {
                config = value;
            }
        }
        
        public static MasterControl Instance
        {
            get
            {
                if (instance == null)
                    instance = new MasterControl();
                return instance;
            }
        }

        /// <summary>
        /// Read from Configuration on first access and kept afterwards, so a later replacement of
        /// Configuration.KeyLog is not seen here.
        /// </summary>
        private KeyLog _keylog = null;
        public KeyLog KeyLog 
        {
            get
            {
                if (_keylog == null)
                    _keylog = this.Configuration.KeyLog;
                return _keylog;
            }
        }

        public bool IsShortcutRecordingInProgress
        {
            get
            {
                // Set to the current time by StartShortcutRecording and reset by
                // CancelShortcutRecording, so MinValue means no recording is running.
                return (_start_record != DateTime.MinValue);
            }
        }
        /// <summary>
        /// Holds the key log's Enabled value from before recording began; null means there is
        /// nothing to restore on cancel.
        /// </summary>
        private bool? _recording_previously = null;
        private DateTime _start_record = DateTime.MinValue;
        /// <summary>
        /// Set just before scraping, and used as the upper time bound by the parameterless
        /// ScrapeKeyLog.
        /// </summary>
        private DateTime _stop_record = DateTime.MinValue;
        private KeyMap _setupMapKeyMaps = null;

        private MasterControl()
        {

            // Loaded once, at construction; if the load returns null, TranslateSetupMapTestKey
            // returns -1 for every input.
            _setupMapKeyMaps = LoadSetupMapKeyMaps();
        }

        /// <summary>
        /// The file name comes from EnumNames.First for the variant; a null load is not cached, so
        /// the next call tries to load it again.
        /// </summary>
        private KeyMap LoadKeyMapFor(BlasterVariant Blaster)
        {
            KeyMap result = null;
            lock (Maps)
            {
                if (!Maps.ContainsKey(Blaster))
                {
                    result = Serializer<KeyMap>.Load(EnumNames.First(Blaster));
                    if (result == null)
                        return null;
                    Maps.Add(Blaster, result);
                }
                else
                    result = Maps[Blaster];
            }
            return result;
        }

        /// <summary>
        /// The result is not stored in Maps; the lock only serializes this load with the
        /// per-variant loads.
        /// </summary>
        private KeyMap LoadSetupMapKeyMaps()
        {
            KeyMap result = null;
            lock (Maps)
            {
                result = Serializer<KeyMap>.Load(SetupMapKeyMapFile);
            }
            return result;
        }

        /// <summary>
        /// Codeset is upper-cased so keys built from "ab12" and "AB12" match, which fits the
        /// case-insensitive search in GetCodeset; Codeset must not be null.
        /// </summary>
        private string MakeCodesetKey(BlasterVariant Blaster, string Codeset)
        {
            return Blaster.ToString() + Codeset.ToUpper();
        }

        private List<KeyLogEvent> ScrapeKeyLog()
        {
            return ScrapeKeyLog(_stop_record);
        }

        /// <summary>
        /// First adds a Blaster entry for the variant when none exists, then deletes every binary
        /// with the same variant and codeset (compared case-insensitively), then adds the new one.
        /// The GetCodeset cache is not touched here; InvalidateCodeset removes an entry under the
        /// same key.
        /// </summary>
        public void AddCodeset(BlasterBinary blaster)
        {
            var bs = config.AllBlasters;
            if (bs != null)
            {
                var b = bs.Where(s => s.Variant == blaster.Variant).FirstOrDefault();
                if (b == null)
                    config.NewBlaster(blaster.Variant);
            }
            var binaries = config.AllBlasterBinaries;
            // This local shadows the cache field of the same name and refers to the
            // Configuration's collection.
            var bin = binaries?.Where(s => blaster.Codeset.Equals(s.Codeset, StringComparison.InvariantCultureIgnoreCase) && s.Variant == blaster.Variant);
            if (bin != null && bin.Count() > 0)
                foreach (var b in bin.ToArray())
                {
                    try
                    {
                        config.DeleteItem(b);
                    }
                    catch (Exception e)
                    {
                        Config.Debug(e.ToString());
                    }
                }
            config.AddIfNeeded(blaster);
        }

        /// <summary>
        /// Clears every event in the key log, not only those logged during the recording; both
        /// StopShortcutRecording overloads end here.
        /// </summary>
        public void CancelShortcutRecording()
        {
            if (_recording_previously != null)
                this.KeyLog.Enabled = _recording_previously.Value;
            _recording_previously = null;
            _start_record = DateTime.MinValue;
            _stop_record = DateTime.MinValue;
            this.KeyLog.Events.Clear();
        }

        public void ForgetMaps()
        {
            lock (Maps)
            {
                Maps.Clear();
            }
        }

        /// <summary>
        /// Returns the cached binary when present, otherwise the first Configuration binary with
        /// this variant and codeset. Only hits are cached, so a missing codeset is searched again
        /// on each call.
        /// </summary>
        public BlasterBinary GetCodeset(BlasterVariant blaster, string codeset)
        {
            BlasterBinary result = null;

            string key = MakeCodesetKey(blaster, codeset);
            lock (binaries)
            {
                if (binaries.ContainsKey(key))
                    return binaries[key];
                result = Configuration.AllBlasterBinaries.Where(s => codeset.Equals(s.Codeset, StringComparison.InvariantCultureIgnoreCase) && s.Variant == blaster).FirstOrDefault();
                if (result != null)
                    binaries.Add(key, result);
            }
            return result;
        }

        /// <summary>
        /// Returns -1 when the map is missing, outron is null or empty, or no key matches; First
        /// throws when nothing matches, and that is caught and logged. The outron comparison is
        /// case-sensitive.
        /// </summary>
        public int GetFuncIdByOutron(BlasterVariant blaster, string outron)
        {
            int result = -1;
            var themap = LoadKeyMapFor(blaster);
            if (themap != null && !String.IsNullOrEmpty(outron))
            {
                try
                {
                    var res = themap.Keys.First(t => t.Outron == outron);
                    if (res != null)
                    {
                        result = res.KeyId;
                    }
                    else
                    {
                        Config.Debug(String.Format("The key is not found for outron '{0}'", outron));
                    }
                }
                catch (Exception)
                {
                    Config.Debug(String.Format("The key is not found for outron '{0}'", outron));
                }
            }
            return result;
        }
        
        /// <summary>
        /// Uses the first character of the parent device's DeviceType as the mode, and returns -1
        /// when the control has no outron for the anchor.
        /// </summary>
        public int GetKeyNumber(Control button, Anchor anchor, BlasterVariant variant)
        {
            var parent = button.ParentDevice;
            var outron = button.GetOutronForAnchor(anchor);
            if (outron == null)
                return -1;
            return Translate(variant, parent.DeviceType[0], outron);
        }

        /// <summary>
        /// Expects a loaded map for the variant with at least one key, because Max is taken over
        /// the key ids.
        /// </summary>
        public int GetMaxKeyId(BlasterVariant blaster)
        {
            return LoadKeyMapFor(blaster).Keys.Max(s => s.KeyId);
        }

        /// <summary>
        /// Returns String.Empty, not null, when the map or the key id is missing.
        /// </summary>
        public string GetOutronByFuncId(BlasterVariant blaster, int functionId)
        {

            var res = LoadKeyMapFor(blaster)?.Keys.FirstOrDefault(t => t.KeyId == functionId);

            if (res != null)
            {
                return res.Outron;
            }

            return String.Empty;
        }

        public OutronDescriptor GetOutronDescriptor(BlasterVariant blaster, string Mode, string Outron)
        {
            var keyMap = LoadKeyMapFor(blaster);
            if (keyMap != null)
                return keyMap.GetOutronDescriptor(Mode, Outron);
            return null;
        }

        /// <summary>
        /// Only the two Boxee device types have a port; every other type gets -1.
        /// </summary>
        public int GetSimplePort(Device device)
        {
            int result = -1;
            switch (device.IPDeviceType)
            {
                case IPDeviceType.Boxee:
                    result = Boxee.Port;
                    break;
                case IPDeviceType.BoxeeTV:
                    result = BoxeeTV.Port;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Because IsKeyNumberValid accepts any key when no binary is found, a device whose codeset
        /// binary is absent counts as having volume keys.
        /// </summary>
        public bool HasVolumeKeys(Device device)
        {
            bool result = false;
            if (device != null)
            {
                Blaster blaster = device.GetBlaster();
                if (blaster != null)
                    result = IsKeyNumberValid(blaster.Variant, device.CodeSet, VolumeUpKeyCode) && IsKeyNumberValid(blaster.Variant, device.CodeSet, VolumeDownKeyCode);
            }
            return result;
        }

        /// <summary>
        /// Key codes of zero or below are ignored; the count is raised on the binary object shared
        /// through the GetCodeset cache.
        /// </summary>
        public void IncrementKey(BlasterVariant blaster, string codeset, int keyCode)
        {
            if (keyCode <= 0)
            {
                return;
            }
            var bin = GetCodeset(blaster, codeset);
            if (bin != null)
                bin.IncrementKeyCount(keyCode);
        }

        /// <summary>
        /// Removes the cached entry so that the next GetCodeset reads the Configuration again.
        /// </summary>
        public void InvalidateCodeset(BlasterVariant Blaster, string Codeset)
        {
            string key = MakeCodesetKey(Blaster, Codeset);
            lock (binaries)
            {
                if (binaries.ContainsKey(key))
                    binaries.Remove(key);
            }
        }

        public bool IsCodesetAvaliable(BlasterVariant blaster, string Codeset)
        {
            return GetCodeset(blaster, Codeset) != null;
        }

        /// <summary>
        /// Returns true when no binary exists for the variant and codeset, so only a binary that is
        /// present can reject a key number.
        /// </summary>
        public bool IsKeyNumberValid(BlasterVariant blaster, string codeset, int keyNumber)
        {
            BlasterBinary bin;
            bin = GetCodeset(blaster, codeset);
            if (bin == null)
                return true;
            return bin.IsKeyValid(keyNumber);
        }

        /// <summary>
        /// Returns null for device types other than the two Boxee types.
        /// </summary>
        public string MakeSimple(Device device, string outron)
        {
            string result = null;
            switch (device.IPDeviceType)
            {
                case IPDeviceType.Boxee:
                    result = Boxee.FormCommand(outron);
                    break;
                case IPDeviceType.BoxeeTV:
                    result = BoxeeTV.FormCommand(outron);
                    break;
            }
            return result;
        }

        public void OptimizeSortcut(Shortcut target)
        {
        }
        /// <summary>
        /// Removal happens only if no device in the configuration uses the codeset under any
        /// variant. False comes back for an empty codeset, null AllDevices, a codeset still in use,
        /// or no binaries at all.
        /// </summary>
        public bool RemoveCodeset(BlasterVariant variant, string codeset)
        {
            bool ret = false;
            if (!string.IsNullOrEmpty(codeset))
            {
                var allDevs = config.AllDevices;
                if (allDevs != null)
                {
                    var devs = allDevs.Where(d => codeset.Equals(d.CodeSet, StringComparison.InvariantCultureIgnoreCase));
                    if (devs == null || devs.FirstOrDefault() == null)
                    {
                        var allbins = config.AllBlasterBinaries;
                        if (allbins == null || allbins.Length == 0)
                            return false;
                        var bnd = allbins.Where(s => codeset.Equals(s.Codeset, StringComparison.InvariantCultureIgnoreCase) && s.Variant == variant).ToArray();
                        // bnd comes from ToArray and is never null, so true is returned whenever
                        // this point is reached, including when no binary matched the variant.
                        if (bnd != null)
                        {
                            Config.DebugWriteLine("Removing BlasterBinary from configuration: " + codeset);
                            config.RemoveEntities(bnd);
                            ret = true;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Both bounds are inclusive: events dated exactly at the start time or at endTime are
        /// kept.
        /// </summary>
        public List<KeyLogEvent> ScrapeKeyLog(DateTime endTime)
        {
            return this.KeyLog.Events.Where(s => s.Date >= _start_record && s.Date <= endTime).ToList();
        }

        /// <summary>
        /// Keeps one binary per device that has a blaster (same variant, case-insensitive codeset)
        /// and deletes all the rest. For example, with binaries for codesets x and y on one variant
        /// and a single device on codeset "X", the y binary is deleted. When two binaries match the
        /// same device, only the first is spared.
        /// </summary>
        public void ScrubBlasterBinaries()
        {
            Device[] devs = config.AllDevices;
            List<BlasterBinary> bins = new List<BlasterBinary>(config.AllBlasterBinaries);
            foreach (Device device in devs)
            {
                Blaster blaster = device.GetBlaster();
                if (blaster != null)
                {
                    var bine = bins.Where(binary => String.Compare(device.CodeSet, binary.Codeset, true) == 0 && binary.Variant == blaster.Variant).ToArray();
                    if (bine != null && bine.Length > 0)
                        bins.Remove(bine[0]);
                }
            }
            foreach (BlasterBinary bin in bins)
            {
                config.DeleteItem(bin);
            }
        }

        /// <summary>
        /// Saves the current Enabled state before forcing the log on, so that
        /// CancelShortcutRecording can restore it.
        /// </summary>
        public void StartShortcutRecording()
        {
            _recording_previously = this.KeyLog.Enabled;
            this.KeyLog.Enabled = true;
            _start_record = DateTime.Now;
            _stop_record = DateTime.MinValue;
        }

        /// <summary>
        /// Returns null when no recording is running, when room is null, or when no events were
        /// logged; every path cancels, which clears the log and restores its Enabled state.
        /// </summary>
        public Shortcut StopShortcutRecording(Room room)
        {
            if (this._start_record == DateTime.MinValue)
            {
                CancelShortcutRecording();
                return null;
            }
            if (room == null)
            {
                CancelShortcutRecording();
                return null;
            }
            _stop_record = DateTime.Now;
            var events = ScrapeKeyLog();
            if (events == null || events.Count == 0)
            {
                CancelShortcutRecording();
                return null;
            }
            // ToList has already copied the events into a new list, so clearing the log here does
            // not empty the list given to Shortcut.
            CancelShortcutRecording();
            return new Shortcut(room, events);
        }

        /// <summary>
        /// Adds the recorded events to an existing shortcut instead of creating one; when there are
        /// no events, the shortcut is left unchanged.
        /// </summary>
        public void StopShortcutRecording(Shortcut shortcut)
        {
            if (this._start_record == DateTime.MinValue)
            {
                CancelShortcutRecording();
                return;
            }
            _stop_record = DateTime.Now;
            var events = ScrapeKeyLog();
            if (events == null || events.Count == 0)
            {
                CancelShortcutRecording();
                return;
            }
            shortcut.Import(events);
            CancelShortcutRecording();
            return;
        }

        /// <summary>
        /// Takes the first id in the order of the map's keys, or -1 when TranslateAll returns null.
        /// </summary>
        public int Translate(BlasterVariant Blaster, char Mode, string Outron)
        {
            int result = -1;

            int[] all = this.TranslateAll(Blaster, Mode, Outron);
            if (all != null && all.Length > 0)
                result = all[0];

            return result;
        }

        /// <summary>
        /// Returns the upper-cased outron of the first key with this id, or null when the map or
        /// the key is missing; BLASTER_NONE throws ArgumentNullException.
        /// </summary>
        public string Translate(BlasterVariant Blaster, char Mode, int KeyNum)
        {
            if (Blaster == BlasterVariant.BLASTER_NONE)
                throw new ArgumentNullException();

            // Normalize input
            Mode = Mode.ToString().ToUpper()[0];

            KeyMap themap = LoadKeyMapFor(Blaster);
            if (themap == null || themap.Keys == null)
                return null;

            var ovn = from tc in themap.Keys where tc.KeyId == KeyNum select tc;
            foreach (BlasterKey key in ovn)
                return key.Outron.ToUpper();

            return null;
        }

        /// <summary>
        /// The input outron is upper-cased before an exact CompareTo match, so stored outrons must
        /// already be upper-case to be found. For example, "pwr" with mode 'c' is searched as "PWR"
        /// among keys whose Modes contain 'C'. The result is null, never an empty array, when there
        /// is no map or no match.
        /// </summary>
        public int[] TranslateAll(BlasterVariant Blaster, char Mode, string Outron)
        {
            if (Outron == null || Blaster == BlasterVariant.BLASTER_NONE)
                throw new ArgumentNullException();

            // Normalize input
            Mode = Mode.ToString().ToUpper()[0];
            Outron = Outron.ToUpper();

            KeyMap themap = LoadKeyMapFor(Blaster);
            if (themap == null || themap.Keys == null)
                return null;

            BlasterKey[] res = themap.Keys.Where(s => s.Modes.Contains(Mode) && s.Outron.CompareTo(Outron) == 0).ToArray();
            if (res == null || res.Length == 0)
                return null;

            // Ids are copied in the order of the map's keys, which is why Translate can take index
            // 0 as the preferred id.
            int[] codes = new int[res.Length];
            int i = 0;
            foreach (BlasterKey key in res)
            {
                codes[i] = key.KeyId;
                i++;
            }

            return codes;
        }

        /// <summary>
        /// Unlike TranslateAll, the outron match here ignores case; a mode that is not a letter, or
        /// an empty outron, gives -1.
        /// </summary>
        public int TranslateSetupMapTestKey(String outron, char mode)
        {
            int result = -1;
            if (String.IsNullOrEmpty(outron) || !Char.IsLetter(mode) || _setupMapKeyMaps == null)
                return result;

            mode = Char.ToUpper(mode);

            var res = _setupMapKeyMaps.Keys.Where(s => s.Modes.Contains(mode) &&
                                                    String.Compare(s.Outron, outron, true) == 0).FirstOrDefault();
            if (res != null)
            {
                result = res.KeyId;
            }
            return result;
        }

        /// <summary>
        /// Gives the first key that passes ValidKeys, or null when the list is null or filtering
        /// left nothing.
        /// </summary>
        public int? ValidKey(string codeSet, KeyType type, BlasterVariant variant)
        {
            var v = ValidKeys(codeSet, type, variant);
            if (v == null || v.Length == 0)
                return null;
            return v.First();
        }

        /// <summary>
        /// Picks fixed candidate key numbers by key type, then keeps those IsKeyNumberValid accepts
        /// for the variant and codeset. For example, NavUp with codeset "O123" gives {29}, and with
        /// "123" gives {38}. A codeset that starts with 'O' gets no candidates for PowerOn,
        /// PowerOff, DiscreteInput or Input, so the result is null.
        /// </summary>
        public int[] ValidKeys(string CodeSet, KeyType Type, BlasterVariant variant)
        {
            int[] result = null;

            try
            {
                // Only an upper-case 'O' as the first character marks the codeset this way; a null
                // or empty codeset is treated as not marked.
                bool oem = !String.IsNullOrEmpty(CodeSet) && CodeSet[0] == 'O';
                switch (Type)
                {
                    case KeyType.Power:
                        if (oem)
                            result = new int[] { 2 };
                        else
                            result = new int[] { 1 };
                        break;
                    case KeyType.PowerOn:
                        if (!oem)
                            result = new int[] { 2 };
                        break;
                    case KeyType.PowerOff:
                        if (!oem)
                            result = new int[] { 3 };
                        break;
                    case KeyType.DiscreteInput:
                        if (!oem)
                            result = new int[] { 62, 63, 64, 65, 66, 67, 68, 69, 70, 71, 73, 74, 75, 76, 81, 120, 124, 125, 126, 127, 128, 129, 130, 131, 132, 133 };
                        break;
                    case KeyType.NavUp:
                        if (!oem)
                            result = new int[] { 38 };
                        else
                            result = new int[] { 29 };
                        break;
                    case KeyType.NavDown:
                        if (!oem)
                            result = new int[] { 39 };
                        else
                            result = new int[] { 30 };
                        break;
                    case KeyType.NavLeft:
                        if (!oem)
                            result = new int[] { 40 };
                        else
                            result = new int[] { 31 };
                        break;
                    case KeyType.NavRight:
                        if (!oem)
                            result = new int[] { 41 };
                        else
                            result = new int[] { 32 };
                        break;
                    case KeyType.NavSelect:
                        if (!oem)
                            result = new int[] { 42 };
                        else
                            result = new int[] { 33 };
                        break;
                    case KeyType.Input:
                        if (!oem)
                            result = new int[] { 22 };
                        break;
                }
            }
            catch (Exception exc) { Config.Debug(exc.ToString()); }

            if (result != null)
                result = result.Where(s => IsKeyNumberValid(variant, CodeSet, s)).ToArray();
            return result;
        }
    }
}
