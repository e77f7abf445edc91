using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using FENTETRO.Nevo.Config;
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.DataType;
using FENTETRO.NevoCommon.Interfaces;

namespace FENTETRO.Services
{
    /// <summary>
    /// The ISetup every setup flow is given: device types, brands, models and codesets. Local
    /// lookups go to the companion Quickset service (JavaServicesManager.QuicksetService); the
    /// Online* lookups go to the QuickSet online service through QsOnlineManager, which needs
    /// OnlineURL and ReportingURL set and an online session (opened with OEMId and UserId, the
    /// user created with ProductCode when it is not known yet).
    /// </summary>
    public class SetupManager : ISetup
    {
        /// <summary>
        /// Brands offered first, per device type, in the database's order.
        /// </summary>
        private const int TopBrandsCount = 10;
        private const int OnlinePageSize = 50;
        private const int MaxOnlinePages = 20;
        private const string PrimaryMnemonic = "POWER";

        /// <summary>
        /// Device type categories as the UI shows them: letters (comma separated where several
        /// letters share one category) and the string resource that names them.
        /// </summary>
        private static readonly string[][] Categories =
        {
            new[] { "T", "DeviceType_T" },
            new[] { "C", "DeviceType_C" },
            new[] { "N", "DeviceType_N" },
            new[] { "S", "DeviceType_S" },
            new[] { "V", "DeviceType_V" },
            new[] { "Y", "DeviceType_Y" },
            new[] { "R,M", "DeviceType_RM" },
            new[] { "A", "DeviceType_A" },
            new[] { "D", "DeviceType_D" },
            new[] { "H", "DeviceType_H" }
        };

        /// <summary>
        /// Sub-device lists (string arrays) with the name resource and letters of their category.
        /// </summary>
        private static readonly string[][] SubDeviceLists =
        {
            new[] { "TVSubDeviceTypes", "DeviceType_T", "T" },
            new[] { "CABLESubDeviceTypes", "DeviceType_C", "C" },
            new[] { "SATSubDeviceTypes", "DeviceType_S", "S" },
            new[] { "VideoAccessorySubDeviceTypes", "DeviceType_N", "N" },
            new[] { "DVRSubDeviceTypes", "DeviceType_DVR", "C" },
            new[] { "VCRSubDeviceTypes", "DeviceType_V", "V" },
            new[] { "DVDSubDeviceTypes", "DeviceType_Y", "Y" },
            new[] { "AUDIOSubDeviceTypes", "DeviceType_RM", "R,M" },
            new[] { "AMPSubDeviceTypes", "DeviceType_A", "A" },
            new[] { "CDSubDeviceTypes", "DeviceType_D", "D" },
            new[] { "HomeAutomationSubDeviceTypes", "DeviceType_H", "H" }
        };

        private static readonly object _lockSingleton = new object();
        private static SetupManager _singleton;

        /// <summary>
        /// The Quickset service keeps the last brand and model lists it returned and the index
        /// calls refer to them, so one lookup at a time talks to it.
        /// </summary>
        private readonly object _lockQuickset = new object();
        private readonly object _lockOnline = new object();

        /// <summary>
        /// Brands of the open database by name; each knows its index in the brand list of every
        /// device type it appears in.
        /// </summary>
        private readonly Dictionary<string, DeviceBrand> _brands = new Dictionary<string, DeviceBrand>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string[]> _brandsByType = new Dictionary<string, string[]>();

        private string _oemId = string.Empty;
        private string _userId = string.Empty;
        private string _onlineUrl = string.Empty;
        private string _reportingUrl = string.Empty;
        private bool _onlineSession;

        private SetupManager()
        {
            DatabaseRegionCode = RegionCode.USA;
            Language = "En";
            ProductCode = string.Empty;
            EncryptionVector = string.Empty;
        }

        public static SetupManager Singleton
        {
            get
            {
                lock (_lockSingleton)
                {
                    if (_singleton == null)
                    {
                        _singleton = new SetupManager();
                    }
                }
                return _singleton;
            }
        }

        #region Settings

        public BlasterManager BlasterManager { get; set; }

        public RegionCode DatabaseRegionCode { get; set; }

        public string Language { get; set; }

        public string OEMId
        {
            get { return _oemId; }
            set
            {
                if (value != _oemId)
                {
                    _oemId = value;
                    _onlineSession = false;
                }
            }
        }

        public string UserId
        {
            get { return _userId; }
            set
            {
                if (value != _userId)
                {
                    _userId = value;
                    _onlineSession = false;
                }
            }
        }

        public string ProductCode { get; set; }

        /// <summary>
        /// The app's secret for the companion service's caller token (see EncryptionKey).
        /// </summary>
        public string EncryptionVector { get; set; }

        public string OnlineURL
        {
            get { return _onlineUrl; }
            set
            {
                _onlineUrl = value;
                QsOnlineManager.Instance.QuicksetUrl = value;
                _onlineSession = false;
            }
        }

        public string ReportingURL
        {
            get { return _reportingUrl; }
            set
            {
                _reportingUrl = value;
                QsOnlineManager.Instance.ReportingUrl = value;
            }
        }

        /// <summary>
        /// EncryptionVector as key bytes: a string of hex digit pairs is decoded, any other text
        /// is taken as UTF-8. Null when there is no vector.
        /// </summary>
        internal byte[] EncryptionKey
        {
            get
            {
                string vector = EncryptionVector;
                if (string.IsNullOrEmpty(vector))
                {
                    return null;
                }
                if (vector.Length % 2 == 0 && vector.All(Uri.IsHexDigit))
                {
                    byte[] key = new byte[vector.Length / 2];
                    for (int i = 0; i < key.Length; i++)
                    {
                        key[i] = byte.Parse(vector.Substring(i * 2, 2), NumberStyles.HexNumber);
                    }
                    return key;
                }
                return Encoding.UTF8.GetBytes(vector);
            }
        }

        #endregion

        /// <summary>
        /// The key every Quickset call carries: the one the companion service issued to this app.
        /// </summary>
        public string GetAuthKey()
        {
            return JavaServicesManager.Singleton.AuthenticationKey;
        }

        /// <summary>
        /// Called after the blaster manager opened another code database: brand lists and indexes
        /// of the old one no longer apply.
        /// </summary>
        public void DatabaseOpened()
        {
            lock (_lockQuickset)
            {
                _brands.Clear();
                _brandsByType.Clear();
            }
        }

        #region Device types

        public List<NevoDeviceType> GetDeviceCategories()
        {
            // Only the categories the open database has a type for; all of them when the service
            // cannot be asked.
            string[] typeNames = RetrieveDeviceTypes();
            List<NevoDeviceType> categories = new List<NevoDeviceType>();
            foreach (string[] category in Categories)
            {
                string letters = category[0];
                if (typeNames != null && !SplitLetters(letters).Any(l => typeNames.Contains(DeviceTypeHelper.GetDeviceTypeName(l))))
                {
                    continue;
                }
                categories.Add(new NevoDeviceType(categories.Count, letters, GetName(category[1], letters)));
            }
            return categories;
        }

        public List<NevoDeviceType> GetDeviceTypes()
        {
            List<NevoDeviceType> types = new List<NevoDeviceType>();
            string[] typeNames = RetrieveDeviceTypes();
            if (typeNames != null)
            {
                string[] allLetters = Categories.SelectMany(c => SplitLetters(c[0])).ToArray();
                for (int i = 0; i < typeNames.Length; i++)
                {
                    string letters = string.Join(",", allLetters.Where(l => DeviceTypeHelper.GetDeviceTypeName(l) == typeNames[i]));
                    types.Add(new NevoDeviceType(i, letters, typeNames[i]));
                }
            }
            return types;
        }

        public List<PrimaryDeviceGroup> GetSubDeviceTypes()
        {
            // One group per set of letters the setup treats as alike (TV; cable, satellite and
            // video accessories; VCR and DVD; audio; home control).
            List<PrimaryDeviceGroup> groups = new List<PrimaryDeviceGroup>();
            foreach (string[] list in SubDeviceLists)
            {
                string[] names = NevoStringManager.GetResourceArrayStrings(list[0]);
                if (names == null || names.Length == 0)
                {
                    continue;
                }
                string groupName = GetDeviceTypeGroup(list[2]);
                PrimaryDeviceGroup group = groups.FirstOrDefault(g => g.Name == groupName);
                if (group == null)
                {
                    group = new PrimaryDeviceGroup(groupName);
                    groups.Add(group);
                }
                SubDeviceCategory category = new SubDeviceCategory(GetName(list[1], list[2]), list[2]);
                category.SetItems(names);
                group.AddCategory(category);
            }
            return groups;
        }

        /// <summary>
        /// The letters of the device group the type belongs to, without separators ("CSN" for
        /// "S"); setup map files are named after it.
        /// </summary>
        public string GetDeviceTypeGroup(string deviceType)
        {
            if (string.IsNullOrEmpty(deviceType))
            {
                return deviceType;
            }
            return DeviceTypeHelper.GetDeviceGroupLetters(deviceType.Substring(0, 1)).Replace(",", string.Empty);
        }

        /// <summary>
        /// The function the smart code search tries first; the power key for every device type.
        /// </summary>
        public string GetOSMPrimaryMnemonic(string deviceType)
        {
            return PrimaryMnemonic;
        }

        #endregion

        #region Local database (Quickset service)

        public string[] GetBrands(string deviceTypes)
        {
            List<string> brands = new List<string>();
            lock (_lockQuickset)
            {
                foreach (string typeName in TypeNames(deviceTypes))
                {
                    string[] typeBrands = LoadBrands(typeName, false);
                    if (typeBrands != null)
                    {
                        brands.AddRange(typeBrands);
                    }
                }
            }
            return brands.Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(b => b, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        public string[] GetTopBrands(string deviceTypes)
        {
            List<string> brands = new List<string>();
            lock (_lockQuickset)
            {
                foreach (string typeName in TypeNames(deviceTypes))
                {
                    string[] typeBrands = LoadBrands(typeName, false);
                    if (typeBrands != null)
                    {
                        brands.AddRange(typeBrands.Take(TopBrandsCount));
                    }
                }
            }
            return brands.Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        }

        /// <summary>
        /// Top brands of a sub-device type the user picked; the type is as specific as the
        /// database knows it, so this is the top list of that type.
        /// </summary>
        public string[] GetDetailedTopBrands(string deviceType)
        {
            return GetTopBrands(deviceType);
        }

        public string[] GetCodesetsByBrand(string deviceTypes, string brand)
        {
            List<string> codesets = new List<string>();
            QuicksetService qs = JavaServicesManager.Singleton.QuicksetService;
            if (qs != null && !string.IsNullOrEmpty(brand))
            {
                lock (_lockQuickset)
                {
                    foreach (string typeName in TypeNames(deviceTypes))
                    {
                        int index = SelectBrand(typeName, brand);
                        if (index >= 0)
                        {
                            string[] found = Call(() => qs.RetrieveCodesetsByBrand(index, GetAuthKey()));
                            if (found != null)
                            {
                                codesets.AddRange(found);
                            }
                        }
                    }
                }
            }
            return codesets.Distinct().ToArray();
        }

        /// <summary>
        /// Models of the brand whose fuzzy score for the search text is at least fuzzyThreshold,
        /// one result per codeset of each model, best score first.
        /// </summary>
        public List<ModelSearchResult> GetModels(string deviceTypes, string brand, string searchModelString, int fuzzyThreshold)
        {
            List<ModelSearchResult> results = new List<ModelSearchResult>();
            QuicksetService qs = JavaServicesManager.Singleton.QuicksetService;
            if (qs != null && !string.IsNullOrEmpty(brand))
            {
                lock (_lockQuickset)
                {
                    Call(() => qs.SetFuzzyThreshold(fuzzyThreshold, GetAuthKey()));
                    foreach (string typeName in TypeNames(deviceTypes))
                    {
                        int index = SelectBrand(typeName, brand);
                        if (index < 0)
                        {
                            continue;
                        }
                        string[] models = Call(() => qs.RetrieveModels(index, searchModelString ?? string.Empty, GetAuthKey()));
                        if (models == null || models.Length == 0)
                        {
                            continue;
                        }
                        int[] scores = Call(() => qs.RetrieveModelFuzzyValues(models.Length, GetAuthKey()));
                        for (int i = 0; i < models.Length; i++)
                        {
                            int modelIndex = i;
                            string[] codesets = Call(() => qs.RetrieveCodesets(modelIndex, GetAuthKey()));
                            int score = (scores != null && i < scores.Length) ? scores[i] : 0;
                            if (codesets != null)
                            {
                                foreach (string codeset in codesets)
                                {
                                    results.Add(new ModelSearchResult(models[i], codeset, score, false));
                                }
                            }
                        }
                    }
                }
            }
            // A stable sort keeps the database order among equal scores.
            return results.OrderByDescending(r => r.MatchedValue).ToList();
        }

        /// <summary>
        /// The companion's binary of the codeset; without binary when it holds none (the code test then
        /// downloads the codeset online).
        /// </summary>
        public BlasterBinary GetCodesetData(string codeset)
        {
            if (string.IsNullOrEmpty(codeset))
            {
                return null;
            }
            byte[] binary = null;
            QuicksetService qs = JavaServicesManager.Singleton.QuicksetService;
            if (qs != null)
            {
                binary = Call(() => qs.GetCodesetBinary(GetAuthKey(), codeset));
            }
            return CreateBlasterBinary(codeset, binary);
        }

        /// <summary>
        /// The keys tried first (primary) and next (backup) when testing a codeset, by the
        /// codeset's device type. False for a type with no test keys.
        /// </summary>
        public bool GetCodesetTestFunctions(string codeset, out List<int> primaryTestKeys, out List<int> backupTestKeys)
        {
            primaryTestKeys = null;
            backupTestKeys = null;
            List<byte[]> functions = DeviceTypeHelper.GetDeviceTestFunctions(codeset);
            if (functions == null || functions.Count < 2)
            {
                return false;
            }
            primaryTestKeys = functions[0].Select(k => (int)k).ToList();
            backupTestKeys = functions[1].Select(k => (int)k).ToList();
            return true;
        }

        #endregion

        #region Online (QuickSet online service)

        public string[] GetOnlineBrands(string deviceTypes)
        {
            List<string> brands = new List<string>();
            if (OpenOnlineSession())
            {
                for (int page = 0; page < MaxOnlinePages; page++)
                {
                    string[] found = null;
                    int pageIndex = page;
                    int result = CallOnline(() => QsOnlineManager.Instance.GetBrands(Language, (int)DatabaseRegionCode, deviceTypes, pageIndex, OnlinePageSize, out found));
                    if (result != 0 || found == null)
                    {
                        break;
                    }
                    brands.AddRange(found);
                    if (found.Length < OnlinePageSize)
                    {
                        break;
                    }
                }
            }
            return brands.Count > 0 ? brands.Distinct(StringComparer.OrdinalIgnoreCase).ToArray() : null;
        }

        public string[] GetOnlineCodesetsByBrand(string deviceTypes, string brand)
        {
            List<string> codesets = new List<string>();
            if (OpenOnlineSession())
            {
                for (int page = 0; page < MaxOnlinePages; page++)
                {
                    string[] found = null;
                    int[] isInternal = null;
                    int pageIndex = page;
                    int result = CallOnline(() => QsOnlineManager.Instance.GetCodes(Language, (int)DatabaseRegionCode, deviceTypes, brand, string.Empty, false, pageIndex, OnlinePageSize, out found, out isInternal));
                    if (result != 0 || found == null)
                    {
                        break;
                    }
                    codesets.AddRange(found);
                    if (found.Length < OnlinePageSize)
                    {
                        break;
                    }
                }
            }
            return codesets.Count > 0 ? codesets.Distinct().ToArray() : null;
        }

        public List<ModelSearchResult> GetOnlineModels(string deviceTypes, string brand, string searchModelString, int fuzzyThreshold)
        {
            List<ModelSearchResult> results = new List<ModelSearchResult>();
            if (OpenOnlineSession())
            {
                for (int page = 0; page < MaxOnlinePages; page++)
                {
                    string[] codes = null;
                    string[] models = null;
                    int[] isInternal = null;
                    int[] fuzzyValues = null;
                    int pageIndex = page;
                    int result = CallOnline(() => QsOnlineManager.Instance.ModelSearch((int)DatabaseRegionCode, deviceTypes, brand, searchModelString, fuzzyThreshold, true, pageIndex, OnlinePageSize, out codes, out models, out isInternal, out fuzzyValues));
                    if (result != 0 || codes == null || models == null)
                    {
                        break;
                    }
                    for (int i = 0; i < codes.Length && i < models.Length; i++)
                    {
                        int score = (fuzzyValues != null && i < fuzzyValues.Length) ? fuzzyValues[i] : 0;
                        bool internalCode = isInternal != null && i < isInternal.Length && isInternal[i] != 0;
                        results.Add(new ModelSearchResult(models[i], codes[i], score, internalCode));
                    }
                    if (codes.Length < OnlinePageSize)
                    {
                        break;
                    }
                }
            }
            return results.OrderByDescending(r => r.MatchedValue).ToList();
        }

        public BlasterBinary GetOnlineCodesetData(string codeset)
        {
            if (string.IsNullOrEmpty(codeset) || !OpenOnlineSession())
            {
                return null;
            }
            byte[] data = null;
            int result = CallOnline(() => QsOnlineManager.Instance.GetCodeData(codeset.Substring(0, 1), codeset, out data));
            return result == 0 ? CreateBlasterBinary(codeset, data) : null;
        }

        public bool GetUserConfigurationOnline(string email, string label, out byte[] data)
        {
            byte[] found = null;
            bool done = OpenOnlineSession() &&
                        CallOnline(() => QsOnlineManager.Instance.GetUserConfiguration(email, label, out found)) == 0;
            data = done ? found : null;
            return done;
        }

        public bool StoreUserConfigurationOnline(string email, byte[] data, string label)
        {
            return OpenOnlineSession() &&
                   CallOnline(() => QsOnlineManager.Instance.StoreUserConfiguration(email, data, label)) == 0;
        }

        public bool SubmitReportOnline(string reportType, int reportVersion, string reportId, string blasterId, byte[] data)
        {
            return OpenOnlineSession() &&
                   CallOnline(() => QsOnlineManager.Instance.SubmitReport(reportType, reportVersion, reportId, blasterId, data)) == 0;
        }

        /// <summary>
        /// Signs in to the online service as UserId (the tablet's id when none is set) for OEMId,
        /// creating the user for ProductCode when signing in fails. The session is kept until the
        /// URL, OEM or user changes.
        /// </summary>
        private bool OpenOnlineSession()
        {
            lock (_lockOnline)
            {
                if (_onlineSession)
                {
                    return true;
                }
                string userId = string.IsNullOrEmpty(UserId) ? SystemInfo.UniqueIdentifier : UserId;
                string rc = null;
                int result = CallOnline(() => QsOnlineManager.Instance.AuthenticateUser(OEMId, userId, out rc));
                if (result != 0 || string.IsNullOrEmpty(rc))
                {
                    result = CallOnline(() => QsOnlineManager.Instance.CreateUser(OEMId, ProductCode, userId, out rc));
                }
                _onlineSession = (result == 0) && !string.IsNullOrEmpty(rc);
                if (!_onlineSession)
                {
                    Logger.DebugWriteLine("QuickSet online: no session, result " + result);
                }
                return _onlineSession;
            }
        }

        /// <summary>
        /// Runs an online call; a call that throws (no URL, no session) gives result 1, as a call
        /// with no answer does.
        /// </summary>
        private static int CallOnline(Func<int> call)
        {
            try
            {
                return call();
            }
            catch (Exception ex)
            {
                FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(ex.ToString());
                return 1;
            }
        }

        #endregion

        #region Helpers

        private string[] RetrieveDeviceTypes()
        {
            QuicksetService qs = JavaServicesManager.Singleton.QuicksetService;
            if (qs == null)
            {
                return null;
            }
            lock (_lockQuickset)
            {
                return Call(() => qs.RetrieveDeviceTypes(GetAuthKey()));
            }
        }

        /// <summary>
        /// The type's brands in the database's order. With select set the list is asked for again
        /// even when known, so the service's current brand list (which brand indexes refer to) is
        /// this type's. Call with _lockQuickset held.
        /// </summary>
        private string[] LoadBrands(string typeName, bool select)
        {
            string[] brands;
            if (!select && _brandsByType.TryGetValue(typeName, out brands))
            {
                return brands;
            }
            QuicksetService qs = JavaServicesManager.Singleton.QuicksetService;
            if (qs == null)
            {
                return null;
            }
            brands = Call(() => qs.RetrieveBrands(typeName, string.Empty, GetAuthKey()));
            if (brands != null)
            {
                _brandsByType[typeName] = brands;
                for (int i = 0; i < brands.Length; i++)
                {
                    DeviceBrand brand;
                    if (!_brands.TryGetValue(brands[i], out brand))
                    {
                        brand = new DeviceBrand(brands[i]);
                        _brands.Add(brands[i], brand);
                    }
                    brand.BrandIndexMap[typeName] = i;
                }
            }
            return brands;
        }

        /// <summary>
        /// Makes the type's brand list the service's current one and gives the brand's index in
        /// it, -1 when the type has no such brand. Call with _lockQuickset held.
        /// </summary>
        private int SelectBrand(string typeName, string brandName)
        {
            if (LoadBrands(typeName, true) == null)
            {
                return -1;
            }
            DeviceBrand brand;
            int index;
            if (_brands.TryGetValue(brandName, out brand) && brand.BrandIndexMap.TryGetValue(typeName, out index))
            {
                return index;
            }
            return -1;
        }

        /// <summary>
        /// The database's type names for letters such as "T" or "C,S,N" (several letters can share
        /// one type name).
        /// </summary>
        private static IEnumerable<string> TypeNames(string deviceTypes)
        {
            return SplitLetters(deviceTypes)
                .Select(l => DeviceTypeHelper.GetDeviceTypeName(l))
                .Where(n => !string.IsNullOrEmpty(n))
                .Distinct();
        }

        private static string[] SplitLetters(string letters)
        {
            if (string.IsNullOrEmpty(letters))
            {
                return new string[0];
            }
            return letters.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                          .Select(l => l.Trim().ToUpperInvariant())
                          .ToArray();
        }

        /// <summary>
        /// The display name from the string resource, else the type name of the first letter.
        /// </summary>
        private static string GetName(string resourceId, string letters)
        {
            string name = NevoStringManager.GetResourceString(resourceId);
            if (string.IsNullOrEmpty(name))
            {
                string[] split = SplitLetters(letters);
                name = split.Length > 0 ? DeviceTypeHelper.GetDeviceTypeName(split[0]) : letters;
            }
            return name;
        }

        private BlasterBinary CreateBlasterBinary(string codeset, byte[] binary)
        {
            BlasterBinary blasterBinary = new BlasterBinary();
            blasterBinary.Binary = binary;
            blasterBinary.Codeset = codeset;
            blasterBinary.DeviceType = codeset.Substring(0, 1);
            blasterBinary.Date = DateTime.Now;
            BlasterManager blasterManager = BlasterManager;
            if (blasterManager != null)
            {
                // The variant the configuration gives the blaster in use (a Wi-Fi bridge's is its
                // platform, e.g. Hashi, where the database variant is QSMini), as lookups use it.
                FENTETRO.Nevo.Config.Blaster inUse = MasterControl.Instance.Configuration == null || string.IsNullOrEmpty(blasterManager.CurrentBlasterName) ? null
                    : MasterControl.Instance.Configuration.FindBlaster(blasterManager.CurrentBlasterName);
                blasterBinary.Variant = inUse != null ? inUse.Variant : blasterManager.CurrentBlasterVariant;
                blasterBinary.Blaster = blasterManager.CurrentBlasterName;
            }
            return blasterBinary;
        }

        /// <summary>
        /// A Quickset call that fails (the service went away, a remote exception) counts as no
        /// answer.
        /// </summary>
        private static T Call<T>(Func<T> call)
        {
            try
            {
                return call();
            }
            catch (Exception ex)
            {
                FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(ex.ToString());
                return default(T);
            }
        }

        #endregion
    }
}
