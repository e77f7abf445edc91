// Replacement of the companion Java service's code database: device types, brands, models and
// codesets read from a small text file (codes.txt), and the codeset binaries built from it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace CompanionService
{
    /// <summary>
    /// A device type: its codeset letter, the name the app uses for it, and the 4-bit blaster
    /// type ids of its codesets below 4096 and from 4096 to 8191 (-1 = none).
    /// </summary>
    public class DeviceType
    {
        public string Letter;
        public string Name;
        public int TypeId;
        public int HighTypeId;
    }

    public class Codeset
    {
        public string Id;
        public string Brand;
        public int[] Keys;
    }

    public class Model
    {
        public string Brand;
        public string Name;
        public string[] Codesets;
    }

    /// <summary>
    /// A blaster the service can reach: the tablet's own IR (local), an IR bridge on the network
    /// (bridge) or a Portal (portal).
    /// </summary>
    public class BlasterInfo
    {
        public string Name;
        public string Kind;
        public string Version;
        public string Release;
        public int Battery;
        public string Address;
        public int Port;
        public string Platform;
        public bool KeepAlive;
    }

    /// <summary>
    /// The data file. One record per line, fields separated by '|', '#' starts a comment line:
    ///   database|id|name                 code databases OpenDatabase accepts (1 QuickSet, 2 mini)
    ///   type|letter|name|typeId|highTypeId
    ///   codeset|id|brand|keys            keys: ids and ranges, e.g. 1-49,95
    ///   model|brand|name|codesets        codesets comma separated
    ///   blaster|name|local|version|release|battery
    ///   blaster|MAC|bridge|version|release|battery|address|port|platform|keepalive
    ///   blaster|address|portal|version|release|battery
    ///   update|release                   release a blaster reports after an OTA update
    ///   key|secret                       caller-token secret (hex pairs or text); none = any token
    /// Brands of a type are listed in the order their first codeset appears (most used first).
    /// </summary>
    public class CodeDatabase
    {
        /// <summary>
        /// Codeset binary: "QSCB", format 1, the 5 ASCII characters of the codeset, the key count,
        /// then one byte per key id.
        /// </summary>
        public static readonly byte[] BinaryMagic = Encoding.ASCII.GetBytes("QSCB");
        public const byte BinaryFormat = 1;

        public readonly Dictionary<int, string> Databases = new Dictionary<int, string>();
        public readonly List<DeviceType> Types = new List<DeviceType>();
        public readonly List<Codeset> Codesets = new List<Codeset>();
        public readonly List<Model> Models = new List<Model>();
        public readonly List<BlasterInfo> Blasters = new List<BlasterInfo>();
        public readonly List<byte[]> Keys = new List<byte[]>();
        public string UpdatedRelease = string.Empty;

        public static CodeDatabase Load(string path)
        {
            CodeDatabase db = new CodeDatabase();
            int lineNumber = 0;
            foreach (string raw in File.ReadAllLines(path))
            {
                lineNumber++;
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] f = line.Split('|').Select(s => s.Trim()).ToArray();
                try
                {
                    db.Add(f);
                }
                catch (Exception ex)
                {
                    throw new FormatException(string.Format("{0}:{1}: {2}", path, lineNumber, ex.Message), ex);
                }
            }
            return db;
        }

        private void Add(string[] f)
        {
            switch (f[0])
            {
                case "database":
                    Databases[int.Parse(f[1])] = f[2];
                    break;
                case "type":
                    Types.Add(new DeviceType
                    {
                        Letter = f[1].ToUpperInvariant(),
                        Name = f[2],
                        TypeId = int.Parse(f[3]),
                        HighTypeId = f[4] == "-" ? -1 : int.Parse(f[4])
                    });
                    break;
                case "codeset":
                    if (f[1].Length != 5 || !f[1].Substring(1).All(char.IsDigit))
                    {
                        throw new FormatException("codeset id is a letter and four digits: " + f[1]);
                    }
                    Codesets.Add(new Codeset { Id = f[1].ToUpperInvariant(), Brand = f[2], Keys = ParseKeys(f[3]) });
                    break;
                case "model":
                    Models.Add(new Model { Brand = f[1], Name = f[2], Codesets = f[3].Split(',').Select(c => c.Trim().ToUpperInvariant()).ToArray() });
                    break;
                case "blaster":
                    Blasters.Add(new BlasterInfo
                    {
                        Name = f[1],
                        Kind = f[2],
                        Version = f[3],
                        Release = f[4],
                        Battery = int.Parse(f[5]),
                        Address = f.Length > 6 ? f[6] : null,
                        Port = f.Length > 7 ? int.Parse(f[7]) : 0,
                        Platform = f.Length > 8 ? f[8] : null,
                        KeepAlive = f.Length > 9 && f[9] == "true"
                    });
                    break;
                case "update":
                    UpdatedRelease = f[1];
                    break;
                case "key":
                    Keys.Add(ParseSecret(f[1]));
                    break;
                default:
                    throw new FormatException("unknown record " + f[0]);
            }
        }

        private static int[] ParseKeys(string text)
        {
            List<int> keys = new List<int>();
            foreach (string part in text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] range = part.Split('-');
                int first = int.Parse(range[0]);
                int last = range.Length > 1 ? int.Parse(range[1]) : first;
                for (int k = first; k <= last; k++)
                {
                    if (k < 0 || k > 255)
                    {
                        throw new FormatException("key ids are 0 to 255: " + k);
                    }
                    keys.Add(k);
                }
            }
            return keys.Distinct().OrderBy(k => k).ToArray();
        }

        private static byte[] ParseSecret(string text)
        {
            if (text.Length % 2 == 0 && text.All(Uri.IsHexDigit))
            {
                byte[] key = new byte[text.Length / 2];
                for (int i = 0; i < key.Length; i++)
                {
                    key[i] = byte.Parse(text.Substring(i * 2, 2), NumberStyles.HexNumber);
                }
                return key;
            }
            return Encoding.UTF8.GetBytes(text);
        }

        #region Queries

        public DeviceType FindType(string name)
        {
            return Types.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Distinct type names in file order.
        /// </summary>
        public string[] TypeNames()
        {
            return Types.Select(t => t.Name).Distinct().ToArray();
        }

        /// <summary>
        /// The codesets whose letter belongs to the named type.
        /// </summary>
        public IEnumerable<Codeset> CodesetsOfType(string typeName)
        {
            HashSet<string> letters = new HashSet<string>(Types.Where(t => string.Equals(t.Name, typeName, StringComparison.OrdinalIgnoreCase)).Select(t => t.Letter));
            return Codesets.Where(c => letters.Contains(c.Id.Substring(0, 1)));
        }

        /// <summary>
        /// Brands of the type, most used first, filtered to names starting with search.
        /// </summary>
        public string[] Brands(string typeName, string search)
        {
            return CodesetsOfType(typeName)
                .Select(c => c.Brand)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .Where(b => string.IsNullOrEmpty(search) || b.StartsWith(search, StringComparison.OrdinalIgnoreCase))
                .ToArray();
        }

        public Codeset FindCodeset(string id)
        {
            return id == null ? null : Codesets.FirstOrDefault(c => string.Equals(c.Id, id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Models of the brand that have a codeset of the type.
        /// </summary>
        public IEnumerable<Model> ModelsOf(string typeName, string brand)
        {
            HashSet<string> codesets = new HashSet<string>(CodesetsOfType(typeName).Select(c => c.Id));
            return Models.Where(m => string.Equals(m.Brand, brand, StringComparison.OrdinalIgnoreCase) && m.Codesets.Any(codesets.Contains));
        }

        public BlasterInfo FindBlaster(string name)
        {
            return name == null ? null : Blasters.FirstOrDefault(b => string.Equals(b.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The 16-bit blaster code of a codeset: type id in the top 4 bits, number in the low 12;
        /// numbers from 4096 use the type's high id. -1 when the type or number does not fit.
        /// </summary>
        public int ToBlasterCode(string codeset)
        {
            DeviceType type = Types.FirstOrDefault(t => t.Letter == codeset.Substring(0, 1).ToUpperInvariant());
            int number = int.Parse(codeset.Substring(1));
            if (type == null)
            {
                return -1;
            }
            int typeId = type.TypeId;
            if (number >= 4096)
            {
                typeId = type.HighTypeId;
                number -= 4096;
            }
            if (typeId < 0 || number >= 4096)
            {
                return -1;
            }
            return (typeId << 12) | number;
        }

        #endregion

        #region Codeset binaries

        public static byte[] ToBinary(Codeset codeset)
        {
            List<byte> data = new List<byte>(BinaryMagic);
            data.Add(BinaryFormat);
            data.AddRange(Encoding.ASCII.GetBytes(codeset.Id));
            data.Add((byte)codeset.Keys.Length);
            data.AddRange(codeset.Keys.Select(k => (byte)k));
            return data.ToArray();
        }

        /// <summary>
        /// The key ids of a codeset binary made for the given codeset; null when the data is not
        /// such a binary.
        /// </summary>
        public static int[] ReadBinary(string codeset, byte[] data)
        {
            int header = BinaryMagic.Length + 1 + 5 + 1;
            if (data == null || data.Length < header || !data.Take(BinaryMagic.Length).SequenceEqual(BinaryMagic) || data[BinaryMagic.Length] != BinaryFormat)
            {
                return null;
            }
            string id = Encoding.ASCII.GetString(data, BinaryMagic.Length + 1, 5);
            int count = data[header - 1];
            if (!string.Equals(id, codeset, StringComparison.OrdinalIgnoreCase) || data.Length != header + count)
            {
                return null;
            }
            return data.Skip(header).Select(b => (int)b).ToArray();
        }

        #endregion
    }
}
