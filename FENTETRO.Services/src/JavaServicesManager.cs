/*
 * Converts between codeset strings such as "T4200" (one device letter plus four digits) and a
 * packed 16-bit form whose top four bits hold a blaster mode number and whose low twelve bits hold
 * the codeset number. It also binds the companion Java service that supplies the IR, code-database
 * and setup proxies. DeviceTypeHelper's mode tables decide which letters share a mode. When a mode
 * covers several letters, unpacking asks the Quickset proxy of the JavaServicesManager singleton
 * which letter's codeset exists. That proxy, the key and the session stay null or zero until the
 * service connects.
 */
using System ;
using System.Collections.Generic;
using System.Diagnostics;
using System.Json;
using System.Linq;
using System.Security.Authentication;
using FENTETRO.NevoCommon.Diagnostic;
using ServiceStack.Text;

namespace FENTETRO.Services
{
    /// <summary>
    /// Version code and name pair; ResultCode starts at -1 and is left for the caller to set.
    /// </summary>
    public class SoftwareVersion
    {
        public int VersionCode;
        public String VersionName = string.Empty;
        public int ResultCode = -1;
        public SoftwareVersion(int code, string name)
        {
            this.VersionCode = code;
            this.VersionName = name;
        }
    }

    /// <summary>
    /// Static tables and conversions for device letters, blaster mode numbers and codeset strings;
    /// every member is static.
    /// </summary>
    public class DeviceTypeHelper
    {
        /// <summary>
        /// Single-letter device type codes; the first character of a codeset string is one of
        /// these, and several lookups below upper-case the letter before matching.
        /// </summary>
        public const char DEVICEMODE_TV = 'T';
        public const char DEVICEMODE_CABLE_IPTV = 'C';
        public const char DEVICEMODE_SAT_DSS = 'S';
        public const char DEVICEMODE_VCR = 'V';
        public const char DEVICEMODE_DVD = 'Y';
        public const char DEVICEMODE_RECEIVER = 'R';
        public const char DEVICEMODE_AMPLIFIER = 'A';
        public const char DEVICEMODE_CD = 'D';
        public const char DEVICEMODE_HOMECONTROL = 'H';
        public const char DEVICEMODE_MISCAUDIO = 'M';
        public const char DEVICEMODE_VIDEOACCESSORY = 'N';
        /// <summary>
        /// Keys of BlasterDeviceTypesList, one per mode table.
        /// </summary>
        public const String IRBlasterType_QSIR = "QS IR";
        public const String IRBlasterType_Polynesia = "Polynesia IR";
        public const String IRBlasterType_QSIRHighCodesets = "QS IR High Codesets";
        /// <summary>
        /// 2^12: codeset numbers from here up are high codesets, and subtracting this leaves a
        /// value that fits the 12-bit number field of a packed codeset.
        /// </summary>
        public const int HighCodesetNumber = 4096;
        /// <summary>
        /// Exclusive upper bound of high codeset numbers; numbers at or above it are logged as
        /// errors and are not reduced.
        /// </summary>
        public const int MaxHighCodesetNumber = 8192;
        /// <summary>
        /// One device letter followed by four digits, e.g. "T0104".
        /// </summary>
        public const int CODESETSTRINGLENGTH = 5;

        /// <summary>
        /// Test function lists per device group, picked by GetDeviceTestFunctions; each holds two
        /// byte arrays and is handed out as the same shared instance to every caller.
        /// </summary>
        public static readonly List<byte[]> TESTFUNCTIONS_T = new List<byte[]>() { new byte[] {1, 8, 22, 33}, 
                                                              new byte[] {6, 46, 4}};

        public static readonly List<byte[]> TESTFUNCTIONS_CSN = new List<byte[]>() { new byte[] {4, 1, 9, 33}, 
                                                              new byte[] {35, 46, 8}};

        public static readonly List<byte[]> TESTFUNCTIONS_YV = new List<byte[]>() { new byte[] {1, 33, 24, 98}, 
                                                                new byte[] {25, 95, 46}};


        public static readonly List<byte[]> TESTFUNCTIONS_RAMD = new List<byte[]>() { new byte[] {1, 6, 8, 46}, 
                                                                new byte[] {49, 7, 19, 24, 25, 95}};

        public static readonly List<byte[]> TESTFUNCTIONS_H = new List<byte[]>() { new byte[] {1, 4, 6, 8}, 
                                                                new byte[] {9, 22, 27, 28, 30, 31}};

        /// <summary>
        /// Display names. DeviceLetterMappingTable refers to them by position, so inserting or
        /// reordering entries changes which letter maps to which name; index 6 is shared by R and
        /// M.
        /// </summary>
        public static readonly string[] DeviceTypes = 
        {
            "TV", //0
            "Cable, IPTV",
            "Video Accessory",
            "Satellite/DSS",
            "VCR",
            "DVD", 
            "Receiver, Misc Audio", //6
            "Amplifier",
            "CD",
            "Home Control"
        };

        /// <summary>
        /// Comma-joined letter groups searched by GetDeviceGroupLetters, which returns the whole
        /// group a letter belongs to.
        /// </summary>
        static readonly List<string> DeviceGroupLetters = new List<string> { "T", "C,S,N", "V,Y", "A,R,M,D" };
        /// <summary>
        /// Mapping table between device type letter and device type name
        /// </summary>
        static readonly Dictionary<string, string> DeviceLetterMappingTable = new Dictionary<string, string>
        {
            {"T", DeviceTypes[0]},
            {"C", DeviceTypes[1]},
            {"N", DeviceTypes[2]},
            {"S", DeviceTypes[3]},
            {"V", DeviceTypes[4]},
            {"Y", DeviceTypes[5]},
            {"R", DeviceTypes[6]},
            {"M", DeviceTypes[6]},
            {"A", DeviceTypes[7]},
            {"D", DeviceTypes[8]},
            {"H", DeviceTypes[9]}
        };

        /// <summary>
        /// Mode tables per blaster type; each entry pairs a mode number with the letter or
        /// comma-joined letters it serves. Mode numbers go into the top four bits of a packed
        /// codeset, so they must stay within 0 to 15. The standard table uses 0 to 10 without 5,
        /// and the high-codeset table uses 11 to 15 plus 5. ConvertcodesetNumber relies on the high
        /// modes appearing only in the high table. Lookups take the first entry whose letters
        /// match.
        /// </summary>
        static readonly Dictionary<string, List<DeviceModeInfo>> BlasterDeviceTypesList = new Dictionary<string, List<DeviceModeInfo>>
        {
            { IRBlasterType_QSIR, 
                new List<DeviceModeInfo>
                        {
                            new DeviceModeInfo(0, DEVICEMODE_TV.ToString()),
                            new DeviceModeInfo(1, DEVICEMODE_CABLE_IPTV.ToString()),
                            new DeviceModeInfo(2, DEVICEMODE_VIDEOACCESSORY.ToString()),
                            new DeviceModeInfo(3, DEVICEMODE_SAT_DSS.ToString()),
                            new DeviceModeInfo(4, DEVICEMODE_VCR.ToString()),
                            new DeviceModeInfo(6, DEVICEMODE_DVD.ToString()),
                            new DeviceModeInfo(7, DEVICEMODE_RECEIVER.ToString()+","+DEVICEMODE_MISCAUDIO.ToString()),
                            new DeviceModeInfo(8, DEVICEMODE_AMPLIFIER.ToString()),
                            new DeviceModeInfo(9, DEVICEMODE_CD.ToString()),
                            new DeviceModeInfo(10, DEVICEMODE_HOMECONTROL.ToString())
                        }
            },

            { IRBlasterType_QSIRHighCodesets, 
                new List<DeviceModeInfo>
                        {
                            new DeviceModeInfo(11, DEVICEMODE_TV.ToString()),
                            new DeviceModeInfo(12, DEVICEMODE_CABLE_IPTV.ToString()),
                            new DeviceModeInfo(13, DEVICEMODE_VIDEOACCESSORY.ToString()),
                            new DeviceModeInfo(14, DEVICEMODE_SAT_DSS.ToString()),
                            new DeviceModeInfo(5, DEVICEMODE_DVD.ToString()), //DVD
                            new DeviceModeInfo(15, DEVICEMODE_AMPLIFIER.ToString()+","+DEVICEMODE_RECEIVER.ToString()+","+DEVICEMODE_MISCAUDIO.ToString()) //Receiver
                        }
            },
            
            {IRBlasterType_Polynesia, 
                new List<DeviceModeInfo>
                        {
                            new DeviceModeInfo(0, DEVICEMODE_TV.ToString()),
                            new DeviceModeInfo(1, DEVICEMODE_CABLE_IPTV.ToString()+","+DEVICEMODE_SAT_DSS.ToString()),
                            new DeviceModeInfo(2, DEVICEMODE_DVD.ToString()+","+DEVICEMODE_VCR.ToString()),
                            new DeviceModeInfo(3, DEVICEMODE_AMPLIFIER.ToString()+","+DEVICEMODE_RECEIVER.ToString()+","+DEVICEMODE_MISCAUDIO.ToString()),
                            new DeviceModeInfo(4, DEVICEMODE_CD.ToString()),
                            new DeviceModeInfo(5, DEVICEMODE_VIDEOACCESSORY.ToString()),
                            new DeviceModeInfo(5, DEVICEMODE_HOMECONTROL.ToString())
                        }
            }
        };

        /// <summary>
        /// One row of a mode table: DeviceType is the mode number, DeviceLetters one letter or
        /// several joined by commas.
        /// </summary>
        class DeviceModeInfo
        {
            public string DeviceLetters { get; set; }

            public DeviceModeInfo(byte mode, string letters)
            {
                DeviceType = mode;
                DeviceLetters = letters;
            }
            public byte DeviceType { get; set; }
        }

        /// <summary>
        /// Mode number for a letter in the standard QSIR table, or 255 when no entry contains it;
        /// e.g. 'm' becomes 'M', which is found in "R,M", so the result is 7.
        /// </summary>
        public static byte GetBlasterDeviceTypeByLetter(Char letter)
        {
            byte value = 255;
            letter = Char.ToUpper(letter);
            List<DeviceModeInfo> modelist;
            if (BlasterDeviceTypesList.TryGetValue(IRBlasterType_QSIR, out modelist))
            {
                DeviceModeInfo modeinfo = modelist
                                          .Where(devicemodeInfo => devicemodeInfo.DeviceLetters.Contains(letter))
                                          .FirstOrDefault();
                if (modeinfo != null)
                {
                    value = modeinfo.DeviceType;
                }
            }
            return value;
        }

        /// <summary>
        /// Like the one-letter overload, but codeset numbers from 4096 up are looked up in the
        /// high-codeset table. 'T' with 4200 gives 11, while 'V' with 4200 gives 255 because that
        /// table has no VCR entry. Numbers at or above 8192 are logged and still use the high
        /// table.
        /// </summary>
        public static byte GetBlasterDeviceTypeByLetter(Char letter, Int16 idnum)
        {
            byte value = 255;
            letter = Char.ToUpper(letter);
            List<DeviceModeInfo> modelist;

            String modeListKey = IRBlasterType_QSIR;
            if (idnum >= HighCodesetNumber)
            {
                modeListKey = IRBlasterType_QSIRHighCodesets;
            }

            if(idnum >= MaxHighCodesetNumber)
            {
                FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine("ERROR: codeset number is larger than " + MaxHighCodesetNumber + " - " + letter + " " + idnum);
            }

            if (BlasterDeviceTypesList.TryGetValue(modeListKey, out modelist))
            {
                DeviceModeInfo modeinfo = modelist
                                          .Where(devicemodeInfo => devicemodeInfo.DeviceLetters.Contains(letter))
                                          .FirstOrDefault();
                if (modeinfo != null)
                {
                    value = modeinfo.DeviceType;
                }
            }
            return value;
        }

        /// <summary>
        /// Restores the full codeset number for modes found in the high-codeset table by adding
        /// 4096 back; other modes pass through. E.g. mode 11 with 104 gives 4200, while mode 4 with
        /// 104 stays 104.
        /// </summary>
        public static Int16 ConvertcodesetNumber(byte deviceType, Int16 number)
        {
            Int16 value = number;

            List<DeviceModeInfo> modelist;
            if (BlasterDeviceTypesList.TryGetValue(IRBlasterType_QSIRHighCodesets, out modelist))
            {
                DeviceModeInfo modeinfo = modelist.Where(devicemodeInfo => devicemodeInfo.DeviceType == deviceType).FirstOrDefault();
                if (modeinfo != null)
                {
                    value += HighCodesetNumber;
                }
            }
            return value;
        }

        /// <summary>
        /// Reads two bytes as a big-endian packed codeset; anything but a two-element array yields
        /// an empty string. E.g. {0xB0, 0x68} is mode 11 with number 104, which unpacks to "T4200".
        /// </summary>
        public static string ConvertcodesetBytesToString(byte [] code)
        {
            if (code != null && code.Length == 2)
            {
                // Masking keeps both bytes unsigned before they are combined; the result is cast
                // to Int16, so values with the top bit set become negative, which the unpacking
                // masks still decode correctly.
                return ConvertCodesetToString((Int16)(((code[0] << 8) & 0xff00) | (code[1] & 0xff)));
            }

            return string.Empty;
        }

        /// <summary>
        /// Packs the string, then splits it high byte first; a string that cannot be packed gives
        /// -1, so the result is {0xFF, 0xFF}.
        /// </summary>
        public static byte[] ConvertCodesetToBytes(string codeset)
        {
            Int16 value = ConvertCodesetToShort(codeset);
            return new byte[] { (byte)((value & 0xff00) >> 8), (byte)(value & 0xff) };
        }

        /// <summary>
        /// Splits an already packed codeset into high and low byte, the inverse of the combining
        /// step in ConvertcodesetBytesToString.
        /// </summary>
        public static  byte[] ConvertCodesetToBytes(Int16 codeset)
        {
            return new byte[] { (byte)((codeset & 0xff00) >> 8), (byte)(codeset & 0xff) };
        }

        /// <summary>
        /// Packs a codeset string into mode (top four bits) and number (low twelve bits). It
        /// returns -1 when the string is null, is not five characters long, or its last four
        /// characters do not parse. E.g. "T4200": 4200 selects the high table and mode 11, and the
        /// number drops to 104. That gives 0xB068, which as Int16 is -20376.
        /// </summary>
        public static Int16 ConvertCodesetToShort(string codeset)
        {
            Int16 value = -1;
            if (codeset != null && codeset.Length == CODESETSTRINGLENGTH) //make sure the length of codeset is valid 
            {
                string codesetnumber = codeset.Substring(1);
                Int16 idnumber = 0;
                if (Int16.TryParse(codesetnumber, out idnumber))
                {
                    // The mode is chosen from the unreduced number, because the choice between the
                    // standard and high tables depends on it.
                    byte devicetypenumber = GetBlasterDeviceTypeByLetter(codeset[0], idnumber);

                    // Brings high codesets back into the 12-bit range; the mode number already
                    // records that the codeset was high.
                    if (idnumber >= HighCodesetNumber && idnumber < MaxHighCodesetNumber)
                    {
                        idnumber -= HighCodesetNumber;
                    }

                    if (idnumber >= MaxHighCodesetNumber)
                    {
                        FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine("ERROR: codeset number is larger than " + MaxHighCodesetNumber);
                    }

                    try
                    {
                        // Mode goes to bits 12 to 15 and number to bits 0 to 11; both are masked
                        // so neither spills into the other's field.
                        value = (Int16)((((devicetypenumber & 0x0f) << 12) & 0xf000) | (idnumber & 0x0fff));
                    }
                    catch (Exception e)
                    {
                        FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(e.ToString());
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Unpacks using the mode held in the top four bits; masking the sign-extended value keeps
        /// a negative Int16 such as -20376 decoding as mode 11.
        /// </summary>
        public static string ConvertCodesetToString(Int16 codeset)
        {
            return ConvertCodesetToString((byte)((codeset & 0xf000) >> 12), codeset);
        }

        /// <summary>
        /// Builds a codeset string from a mode and a number. It keeps the low twelve bits, adds
        /// 4096 back for high-table modes and prefixes the mode's letter. When the mode covers
        /// several letters and the Quickset proxy is connected, the first letter whose codeset the
        /// proxy returns binary for wins; otherwise the first letter is used. E.g. mode 7 with
        /// number 12 tries "R0012", then "M0012", and falls back to "R0012". An unknown mode
        /// returns an empty string.
        /// </summary>
        public static string ConvertCodesetToString(byte devicetype, Int16 codeset)
        {
            Int16 codesetnumber = (Int16)(codeset & 0x0fff);
            string tvdevicetype = string.Empty;
            string deviceletters = GetDeviceLetterByType(devicetype);

            codesetnumber = ConvertcodesetNumber(devicetype, codesetnumber);

            if (deviceletters != null && deviceletters.Length > 1)
            {
                // The Quickset proxy is null until the companion service connects; without it only
                // the first letter is kept.
                QuicksetService qs = JavaServicesManager.Singleton.QuicksetService;
                if (qs != null)
                {
                    if (!string.IsNullOrEmpty(deviceletters))
                    {
                        foreach (string tvletter in deviceletters.Split(new char[] { ',' }))
                        {
                            // D4 pads to four digits, so the result keeps the five-character form
                            // ConvertCodesetToShort expects; numbers here stay below 8192.
                            string codesetstring = tvletter + codesetnumber.ToString("D4");
                            if (qs.GetCodesetBinary(SetupManager.Singleton.GetAuthKey(), codesetstring) != null)
                            {
                                return codesetstring;
                            }
                        }
                    }
                }
                else
                {
                    deviceletters = deviceletters.Substring(0, 1);
                }
            }

            if (!string.IsNullOrEmpty(deviceletters))
            {
                // Also reached after the candidate search found no codeset, which makes the first
                // letter the fallback.
                deviceletters = deviceletters.Substring(0, 1);
                tvdevicetype = deviceletters + codesetnumber.ToString("D4");
            }
            return tvdevicetype;
        }

        /// <summary>
        /// Returns the comma-joined group containing the letter, e.g. "S" gives "C,S,N"; a letter
        /// in no group, such as "H", comes back unchanged. Matching is a case-sensitive substring
        /// test on the group text.
        /// </summary>
        public static string GetDeviceGroupLetters(string letter)
        {
            string groupletters = letter;

            foreach (string groupItem in DeviceGroupLetters)
            {
                if (groupItem.Contains(letter))
                {
                    groupletters = groupItem;
                    break;
                }
            }
            return groupletters;
        }

        /// <summary>
        /// Letters for a mode number, searching the standard table first and the high-codeset table
        /// second. Mode 5, which is absent from the standard table, gives "Y", and mode 15 gives
        /// "A,R,M". An unknown mode gives an empty string.
        /// </summary>
        public static string GetDeviceLetterByType(byte devicetype)
        {
            string value = string.Empty;
            List<DeviceModeInfo> modelist;
            if (BlasterDeviceTypesList.TryGetValue(IRBlasterType_QSIR, out modelist))
            {
                DeviceModeInfo modeinfo = modelist.Where(devicemodeInfo => devicemodeInfo.DeviceType == devicetype).FirstOrDefault();
                if (modeinfo != null)
                {
                    value = modeinfo.DeviceLetters;
                }
            }

            if (string.IsNullOrEmpty(value))
            {
                if (BlasterDeviceTypesList.TryGetValue(IRBlasterType_QSIRHighCodesets, out modelist))
                {
                    DeviceModeInfo modeinfo = modelist.Where(devicemodeInfo => devicemodeInfo.DeviceType == devicetype).FirstOrDefault();
                    if (modeinfo != null)
                    {
                        value = modeinfo.DeviceLetters;
                    }
                }
            }
            
            return value;
        }

        /// <summary>
        /// Picks a test function list by the codeset's first letter, upper-cased; null or empty
        /// input and letters with no case return null. The lists returned are the shared static
        /// instances, so changing one changes it for every caller.
        /// </summary>
        public static List<byte[]> GetDeviceTestFunctions(string codeset)
        {
            List<byte[]> functions = null;
            if (codeset != null && codeset.Length > 0)
            {
                char deviceLetter = Char.ToUpper(codeset[0]);
                switch (deviceLetter)
                {
                    case DEVICEMODE_TV:
                        functions = TESTFUNCTIONS_T;
                        break;

                    case DEVICEMODE_CABLE_IPTV:
                    case DEVICEMODE_VIDEOACCESSORY:
                    case DEVICEMODE_SAT_DSS:
                        functions = TESTFUNCTIONS_CSN;
                        break;

                    case DEVICEMODE_VCR:
                    case DEVICEMODE_DVD:
                        functions = TESTFUNCTIONS_YV;
                        break;

                    case DEVICEMODE_AMPLIFIER:
                    case DEVICEMODE_CD:
                    case DEVICEMODE_MISCAUDIO:
                    case DEVICEMODE_RECEIVER:
                        functions = TESTFUNCTIONS_RAMD;
                        break;

                    case DEVICEMODE_HOMECONTROL:
                        functions = TESTFUNCTIONS_H;
                        break;
                }
            }
            return functions;
        }

        /// <summary>
        /// Letters at a position in the standard QSIR table, not at a mode number. Index 5 gives
        /// "Y", whose mode is 6, because the table has no mode 5. Out-of-range indexes return an
        /// empty string.
        /// </summary>
        public static string GetDeviceTypeByIndex(int deviceIndex)
        {
            string type = "";
            List<DeviceModeInfo> deviceList =null;
            bool result =  BlasterDeviceTypesList.TryGetValue(IRBlasterType_QSIR, out deviceList);
            if (result && deviceIndex >= 0 && deviceIndex < deviceList.Count)
            {
                type = deviceList[deviceIndex].DeviceLetters;
            }

            return type;
        }

        /// <summary>
        /// Display name through DeviceLetterMappingTable, whose keys are upper-case single letters;
        /// the lookup is case-sensitive, so "t" is not found. A letter that is not a key returns
        /// null, and a null letter makes the lookup throw.
        /// </summary>
        public static string GetDeviceTypeName(string deviceLetter)
        {
            string value = string.Empty;
            DeviceLetterMappingTable.TryGetValue(deviceLetter, out value);
            return value;
        }

        /// <summary>
        /// Mode number from the Polynesia table, or 255 if no entry contains the letter; the first
        /// match wins, so 'N' gives 5 and 'S' gives 1 through "C,S".
        /// </summary>
        public static byte GetPolynesiaBlasterDeviceTypeByLetter(Char letter)
        {
            byte value = 255;
            letter = Char.ToUpper(letter);
            List<DeviceModeInfo> modelist;
            if (BlasterDeviceTypesList.TryGetValue(IRBlasterType_Polynesia, out modelist))
            {
                DeviceModeInfo modeinfo = modelist
                                          .Where(devicemodeInfo => devicemodeInfo.DeviceLetters.Contains(letter))
                                          .FirstOrDefault();
                if (modeinfo != null)
                {
                    value = modeinfo.DeviceType;
                }
            }
            return value;
        }

        /// <summary>
        /// Codeset string for a mode and a plain number, with no 12-bit masking or high-codeset
        /// adjustment. It needs the Quickset proxy even for single-letter modes and returns an
        /// empty string while that proxy is null. For several letters it returns the first whose
        /// codeset the proxy has binary for. Unlike ConvertCodesetToString, it returns an empty
        /// string when none has.
        /// </summary>
        public static string GetCodeset(byte deviceType, UInt16 id)
        {
            string tvdevicetype = string.Empty;
            QuicksetService qs = JavaServicesManager.Singleton.QuicksetService;
            if (qs != null)
            {
                string devicestring = GetDeviceLetterByType(deviceType);
                if (!string.IsNullOrEmpty(devicestring))
                {
                    string[] letters = devicestring.Split(new char[] { ',' });
                    if (letters.Length == 1)
                    {
                        tvdevicetype = devicestring + id.ToString("D4");
                    }
                    else if (letters.Length > 1)
                    {
                        foreach (string tvletter in letters)
                        {
                            string codesetstring = tvletter + id.ToString("D4");
                            if (qs.GetCodesetBinary(SetupManager.Singleton.GetAuthKey(), codesetstring) != null)
                            {
                                tvdevicetype = codesetstring;
                                break;
                            }
                        }
                    }
                }
            }
            return tvdevicetype;
        }
    }

    /// <summary>
    /// Binds the companion Java service (the package named by the string resource
    /// JavaServicePackageName) and holds its three binder proxies: BlasterService (IR),
    /// QuicksetService (the local code database) and SetupService (blasters, sessions, devices).
    /// A proxy is null until the service has connected and again after it disconnects, so callers
    /// test it before use. The authentication key and the session are asked for on first use.
    /// </summary>
    public class JavaServicesManager : IDisposable
    {
        /// <summary>
        /// Resource name that GetServicePackageName looks up.
        /// </summary>
        public const string JavaServicePackageNameId = "JavaServicePackageName";

        /// <summary>
        /// Guards creation of the single instance in Singleton.
        /// </summary>
        private static readonly object _lockSingleton = new object();
        private static JavaServicesManager _singleton;

        /// <summary>
        /// Guards the context, connection list, proxies, key and session. The connection callbacks
        /// take it too, so a proxy never changes while AuthenticationKey or Session is running.
        /// </summary>
        private readonly object _lockServices = new object();
        private Android.Content.Context _context;
        /// <summary>
        /// Only connections whose BindService call returned true; Dispose unbinds exactly these.
        /// </summary>
        private readonly List<ServiceConnection> _connections = new List<ServiceConnection>();
        private BlasterService _blasterService;
        private QuicksetService _quicksetService;
        private SetupService _setupService;
        private string _authenticationKey;
        private int _session;

        /// <summary>
        /// Private, so the Singleton property is the only way to get an instance.
        /// </summary>
        private JavaServicesManager()
        {
        }

        /// <summary>
        /// Never null; before InitJavaServicesManager it holds no service.
        /// </summary>
        public static JavaServicesManager Singleton
        {
            get
            {
                // Every read takes the lock, so threads racing on first use still share one
                // instance.
                lock (_lockSingleton)
                {
                    if (_singleton == null)
                    {
                        _singleton = new JavaServicesManager();
                    }
                }
                return _singleton;
            }
        }

        /// <summary>
        /// Binds the three interfaces of the companion service, one Intent each (action = the
        /// interface descriptor, package = JavaServicePackageName). A second call while bound does
        /// nothing.
        /// </summary>
        public static void InitJavaServicesManager(Android.Content.Context context)
        {
            // Dispose does not clear the singleton, so calling this again after Dispose rebinds
            // the same instance.
            Singleton.Bind(context);
        }

        /// <summary>
        /// Read without the lock and set to null on disconnect, so callers should copy the value to
        /// a local before testing and using it, as OpenDatabase does.
        /// </summary>
        public BlasterService BlasterService
        {
            get { return _blasterService; }
        }

        public QuicksetService QuicksetService
        {
            get { return _quicksetService; }
        }

        public SetupService SetupService
        {
            get { return _setupService; }
        }

        /// <summary>
        /// The key the companion service issued when it accepted this app's caller token (built
        /// from SetupManager.EncryptionVector). Empty while the Quickset service is not connected
        /// or refused the token; the next read tries again.
        /// </summary>
        public string AuthenticationKey
        {
            get
            {
                // Activation runs while the lock is held, so connection callbacks wait until the
                // service answers.
                lock (_lockServices)
                {
                    // The key is reset to null whenever the Quickset proxy connects or
                    // disconnects, so a reconnect triggers a fresh activation here.
                    if (string.IsNullOrEmpty(_authenticationKey) && _quicksetService != null)
                    {
                        try
                        {
                            byte[] secret = SetupManager.Singleton.EncryptionKey;
                            // Without key material no token is sent, and the key stays empty until
                            // a later read.
                            if (secret != null)
                            {
                                string callerToken = new FENTETRO.Services.Encryption.CallerHelper().GetEncryptedStringBase64(secret);
                                // GetAuthToken is read only after activation accepted the token.
                                if (_quicksetService.ActivateQuicksetService(callerToken))
                                {
                                    _authenticationKey = _quicksetService.GetAuthToken();
                                }
                                else
                                {
                                    FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine("JavaServicesManager: the Quickset service refused the caller token");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(ex.ToString());
                        }
                    }
                    // Never returns null.
                    return _authenticationKey ?? string.Empty;
                }
            }
        }

        /// <summary>
        /// The current setup session, opened on first use; 0 while there is no setup service.
        /// </summary>
        public int Session
        {
            get
            {
                lock (_lockServices)
                {
                    // Zero means no session. A failed or zero-valued GetSession leaves it at 0, so
                    // the next read asks again; the setup callback also resets it on connect and
                    // disconnect.
                    if (_session == 0 && _setupService != null)
                    {
                        try
                        {
                            _session = _setupService.GetSession();
                        }
                        catch (Exception ex)
                        {
                            FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(ex.ToString());
                        }
                    }
                    return _session;
                }
            }
        }

        /// <summary>
        /// Opens a new session after the service reported the old one as expired, and returns it.
        /// </summary>
        public int RenewSession()
        {
            // Clearing and reopening take the lock separately; if another thread reads Session in
            // between, both end up with the same new session.
            lock (_lockServices)
            {
                _session = 0;
            }
            return Session;
        }

        public bool OpenQuicksetDatabase()
        {
            return OpenDatabase(QuicksetService.DatabaseType.QuciksetWWDB);
        }

        public bool OpenQSMiniDatabase()
        {
            return OpenDatabase(QuicksetService.DatabaseType.QSMiniWWDB);
        }

        private bool OpenDatabase(QuicksetService.DatabaseType dbType)
        {
            bool opened = false;
            // A local copy, so a disconnect that nulls the field during the call cannot cause a
            // null dereference here; a failing proxy call is caught and reported as not opened.
            QuicksetService qs = _quicksetService;
            if (qs != null)
            {
                try
                {
                    opened = qs.OpenDatabase(dbType);
                }
                catch (Exception ex)
                {
                    FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(ex.ToString());
                }
            }
            Logger.DebugWriteLine("OpenDatabase " + dbType + ": " + opened);
            return opened;
        }

        /// <summary>
        /// Unbinds the service and drops the proxies, the key and the session.
        /// </summary>
        public void Dispose()
        {
            lock (_lockServices)
            {
                // With no context nothing was bound, so only the fields are reset.
                if (_context != null)
                {
                    // Each failure is logged and the loop goes on, so one failing connection does
                    // not keep the others bound.
                    foreach (ServiceConnection connection in _connections)
                    {
                        try
                        {
                            _context.UnbindService(connection);
                        }
                        catch (Exception ex)
                        {
                            FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(ex.ToString());
                        }
                    }
                }
                _connections.Clear();
                // With _context null again, InitJavaServicesManager can bind anew.
                _context = null;
                _blasterService = null;
                _quicksetService = null;
                _setupService = null;
                _authenticationKey = null;
                _session = 0;
            }
        }

        private void Bind(Android.Content.Context context)
        {
            lock (_lockServices)
            {
                // Setting _context under the lock before binding makes a concurrent or repeated
                // call return here; a null context binds nothing.
                if (_context != null || context == null)
                {
                    return;
                }
                _context = context;
            }

            string package = GetServicePackageName(context);
            Logger.DebugWriteLine("Binding companion service: " + package);
            // _context stays set on this early return, so later InitJavaServicesManager calls do
            // nothing until Dispose.
            if (string.IsNullOrEmpty(package))
            {
                FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine("JavaServicesManager: no JavaServicePackageName resource");
                return;
            }

            // These lambdas run inside the connection callbacks under _lockServices; a null binder
            // means a disconnect and drops the proxy.
            BindInterface(context, package, BlasterService.Descriptor, binder =>
            {
                _blasterService = (binder != null) ? new BlasterService(binder) : null;
                // The tablet's own IR emitter, when the service has one, is the blaster "LOCALIR".
                if (_blasterService != null && _blasterService.HasLocalIRBLaster())
                {
                    BlasterManager.Singleton.AddLocalBlaster();
                }
            });
            BindInterface(context, package, QuicksetService.Descriptor, binder =>
            {
                _quicksetService = (binder != null) ? new QuicksetService(binder) : null;
                // A new or lost Quickset proxy invalidates the key, so AuthenticationKey activates
                // again on the next read.
                _authenticationKey = null;
            });
            BindInterface(context, package, SetupService.Descriptor, binder =>
            {
                _setupService = (binder != null) ? new SetupService(binder) : null;
                // Likewise the session, which is reopened on the next Session read.
                _session = 0;
            });
        }

        /// <summary>
        /// Binds one interface through an Intent whose action is the descriptor, limited to the
        /// service package so the service intent is explicit. AutoCreate starts the service if it
        /// is not running. A connection is remembered only when BindService reports success; when
        /// it returns false or throws, the failure is logged and Dispose has nothing to unbind for
        /// it.
        /// </summary>
        private void BindInterface(Android.Content.Context context, string package, string descriptor, Action<Android.OS.IBinder> connected)
        {
            var connection = new ServiceConnection(this, descriptor, connected);
            var intent = new Android.Content.Intent(descriptor);
            intent.SetPackage(package);
            try
            {
                if (context.BindService(intent, connection, Android.Content.Bind.AutoCreate))
                {
                    lock (_lockServices)
                    {
                        _connections.Add(connection);
                    }
                }
                else
                {
                    FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine("JavaServicesManager: cannot bind " + descriptor + " in " + package);
                }
            }
            catch (Exception ex)
            {
                FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// The package name from the app's string lookup; before that is set up (the application
        /// binds first), straight from the context's string resources.
        /// </summary>
        private static string GetServicePackageName(Android.Content.Context context)
        {
            // The app's string lookup wins; the resource fallback covers the time before that
            // lookup is set up.
            string package = NevoStringManager.GetResourceString(JavaServicePackageNameId);
            if (string.IsNullOrEmpty(package))
            {
                try
                {
                    // GetIdentifier returns 0 when the package has no string resource of that
                    // name, leaving the package empty.
                    int id = context.Resources.GetIdentifier(JavaServicePackageNameId, "string", context.PackageName);
                    if (id != 0)
                    {
                        package = context.Resources.GetString(id);
                    }
                }
                catch (Exception ex)
                {
                    FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(ex.ToString());
                }
            }
            return package;
        }

        /// <summary>
        /// One connection per bound interface; it builds or drops that interface's proxy.
        /// </summary>
        private class ServiceConnection : Java.Lang.Object, Android.Content.IServiceConnection
        {
            /// <summary>
            /// The manager whose lock the callbacks take.
            /// </summary>
            private readonly JavaServicesManager _owner;
            private readonly string _descriptor;
            /// <summary>
            /// Receives the binder on connect and null on disconnect.
            /// </summary>
            private readonly Action<Android.OS.IBinder> _connected;

            public ServiceConnection(JavaServicesManager owner, string descriptor, Action<Android.OS.IBinder> connected)
            {
                _owner = owner;
                _descriptor = descriptor;
                _connected = connected;
            }

            /// <summary>
            /// Android delivers this on the main thread; the lock keeps the proxy swap from
            /// interleaving with AuthenticationKey or Session reads.
            /// </summary>
            public void OnServiceConnected(Android.Content.ComponentName name, Android.OS.IBinder service)
            {
                Logger.DebugWriteLine("Companion service connected: " + _descriptor);
                lock (_owner._lockServices)
                {
                    _connected(service);
                }
            }

            /// <summary>
            /// Passing null drops the proxy. The binding itself stays registered, so Android can
            /// connect it again later and OnServiceConnected runs anew.
            /// </summary>
            public void OnServiceDisconnected(Android.Content.ComponentName name)
            {
                Logger.DebugWriteLine("Companion service disconnected: " + _descriptor);
                lock (_owner._lockServices)
                {
                    _connected(null);
                }
            }
        }
    }
}
