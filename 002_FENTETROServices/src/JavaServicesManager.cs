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
    /// Converts between five-character codeset strings such as "T0123" (device letter plus four
    /// digits) and a 16-bit form: top 4 bits hold the blaster device type, low 12 bits the codeset
    /// number.
    /// </summary>
    public class DeviceTypeHelper
    {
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
        public const String IRBlasterType_QSIR = "QS IR";
        public const String IRBlasterType_Polynesia = "Polynesia IR";
        public const String IRBlasterType_QSIRHighCodesets = "QS IR High Codesets";
        /// <summary>
        /// Codeset numbers from 4096 up to 8191 use the high-codeset device types and are stored as
        /// number minus 4096 in the 12-bit field.
        /// </summary>
        public const int HighCodesetNumber = 4096;
        public const int MaxHighCodesetNumber = 8192;
        public const int CODESETSTRINGLENGTH = 5;

        /// <summary>
        /// Each test table is two groups of key function codes sent to try out a codeset for that
        /// device kind.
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
        /// The index comments mark positions used by DeviceLetterMappingTable; "R" and "M" both map
        /// to entry 6.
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
        /// Letters in one group are treated as interchangeable; GetDeviceGroupLetters returns the
        /// whole group string.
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
        /// An entry with several comma-separated letters means one blaster type covers all of them;
        /// lookups match by substring, so the first entry containing the letter wins.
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

        public static byte GetBlasterDeviceTypeByLetter(Char letter)
        {
            // 255 means the letter has no device type in the normal QS IR table.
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

        public static byte GetBlasterDeviceTypeByLetter(Char letter, Int16 idnum)
        {
            byte value = 255;
            letter = Char.ToUpper(letter);
            List<DeviceModeInfo> modelist;

            String modeListKey = IRBlasterType_QSIR;
            // Numbers from 4096 up switch to the high-codeset table, where V, D and H have no
            // entry and give 255.
            if (idnum >= HighCodesetNumber)
            {
                modeListKey = IRBlasterType_QSIRHighCodesets;
            }

            // Only logged; processing continues, and the 12-bit mask later cuts such a number.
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

        public static Int16 ConvertcodesetNumber(byte deviceType, Int16 number)
        {
            Int16 value = number;

            List<DeviceModeInfo> modelist;
            if (BlasterDeviceTypesList.TryGetValue(IRBlasterType_QSIRHighCodesets, out modelist))
            {
                // Types 11 to 15 and 5 belong to the high table, so their stored 12-bit number
                // gets 4096 added back; e.g. type 11 with 100 gives 4196.
                DeviceModeInfo modeinfo = modelist.Where(devicemodeInfo => devicemodeInfo.DeviceType == deviceType).FirstOrDefault();
                if (modeinfo != null)
                {
                    value += HighCodesetNumber;
                }
            }
            return value;
        }

        public static string ConvertcodesetBytesToString(byte [] code)
        {
            if (code != null && code.Length == 2)
            {
                // Big-endian: byte 0 is the high byte, e.g. {0x1B, 0x58} gives 0x1B58.
                return ConvertCodesetToString((Int16)(((code[0] << 8) & 0xff00) | (code[1] & 0xff)));
            }

            return string.Empty;
        }

        public static byte[] ConvertCodesetToBytes(string codeset)
        {
            Int16 value = ConvertCodesetToShort(codeset);
            return new byte[] { (byte)((value & 0xff00) >> 8), (byte)(value & 0xff) };
        }

        public static  byte[] ConvertCodesetToBytes(Int16 codeset)
        {
            return new byte[] { (byte)((codeset & 0xff00) >> 8), (byte)(codeset & 0xff) };
        }

        public static Int16 ConvertCodesetToShort(string codeset)
        {
            Int16 value = -1;
            // Anything other than exactly five characters returns -1, the same value as a failed
            // parse.
            if (codeset != null && codeset.Length == CODESETSTRINGLENGTH) //make sure the length of codeset is valid 
            {
                string codesetnumber = codeset.Substring(1);
                Int16 idnumber = 0;
                if (Int16.TryParse(codesetnumber, out idnumber))
                {
                    // The device type is chosen from the full number before it is reduced, so 4196
                    // selects the high table.
                    byte devicetypenumber = GetBlasterDeviceTypeByLetter(codeset[0], idnumber);

                    // e.g. "T4196": type 11 (0xB) and number 100 give 0xB064.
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
                        // Type 255 masked to 0x0f becomes 15, so an unknown letter ends up in the
                        // type field as 15.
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

        public static string ConvertCodesetToString(Int16 codeset)
        {
            // The shift keeps only the 4 type bits, so a negative Int16 still gives a type from 0
            // to 15.
            return ConvertCodesetToString((byte)((codeset & 0xf000) >> 12), codeset);
        }

        public static string ConvertCodesetToString(byte devicetype, Int16 codeset)
        {
            Int16 codesetnumber = (Int16)(codeset & 0x0fff);
            string tvdevicetype = string.Empty;
            string deviceletters = GetDeviceLetterByType(devicetype);

            codesetnumber = ConvertcodesetNumber(devicetype, codesetnumber);

            // Multi-letter types are ambiguous; the first letter whose codeset binary the Quickset
            // service returns is chosen.
            if (deviceletters != null && deviceletters.Length > 1)
            {
                QuicksetService qs = JavaServicesManager.Singleton.QuicksetService;
                if (qs != null)
                {
                    if (!string.IsNullOrEmpty(deviceletters))
                    {
                        foreach (string tvletter in deviceletters.Split(new char[] { ',' }))
                        {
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
                // Falls back to the first listed letter when no lookup matched or no service is
                // available.
                deviceletters = deviceletters.Substring(0, 1);
                tvdevicetype = deviceletters + codesetnumber.ToString("D4");
            }
            return tvdevicetype;
        }

        public static string GetDeviceGroupLetters(string letter)
        {
            string groupletters = letter;

            foreach (string groupItem in DeviceGroupLetters)
            {
                // A substring test, so a multi-character argument such as "A,R" can also match.
                if (groupItem.Contains(letter))
                {
                    groupletters = groupItem;
                    break;
                }
            }
            return groupletters;
        }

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

            // Types 11 to 15 and 5 are found only in the high-codeset table.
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

        public static List<byte[]> GetDeviceTestFunctions(string codeset)
        {
            List<byte[]> functions = null;
            // Returns null for a null, empty or unknown first letter.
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

        public static string GetDeviceTypeByIndex(int deviceIndex)
        {
            string type = "";
            List<DeviceModeInfo> deviceList =null;
            bool result =  BlasterDeviceTypesList.TryGetValue(IRBlasterType_QSIR, out deviceList);
            // The index is a list position, not a device type; position 5 is type 6 (DVD) since QS
            // IR skips type 5.
            if (result && deviceIndex >= 0 && deviceIndex < deviceList.Count)
            {
                type = deviceList[deviceIndex].DeviceLetters;
            }

            return type;
        }

        public static string GetDeviceTypeName(string deviceLetter)
        {
            string value = string.Empty;
            // TryGetValue sets value to null on a miss, so an unknown letter returns null, not
            // empty; a null letter throws.
            DeviceLetterMappingTable.TryGetValue(deviceLetter, out value);
            return value;
        }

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
        /// Returns empty when no Quickset service exists, even for a type with a single letter.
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
                    // A single letter is used without checking that the codeset exists.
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
}
