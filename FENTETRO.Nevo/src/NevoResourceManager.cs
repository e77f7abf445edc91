using System;
using System.Globalization;
using System.IO;
using System.Linq;

using Android.App;
using Android.Content;

using FENTETRO.Nevo.Config;
using FENTETRO.NevoCommon.Interfaces;

using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;

namespace FENTETRO.Nevo
{
    /// <summary>
    /// The app's resources and files: strings, integers and arrays of the Android resources
    /// (Resources/values) by name or id, asset files, and the paths of the configuration, the
    /// settings and the program guide data under the app's data folder. It is the provider behind
    /// NevoStringManager and StringResourcesManager. Initalize must be called first (the
    /// Application does it in OnCreate).
    /// </summary>
    public class NevoResourceManager : INevoStringManager, IStringResources, INevoFileManager
    {
        private const string ConfigFolderName = "Config";
        private const string EPGFolderName = "EPG";
        private const string ConfigurationFileName = "NevoConfig.xml";
        private const string AppSettingsFileName = "AppSettings.xml";
        private const string BackupExtension = ".bak";
        private const string FunctionLabelPrefix = "func";
        private const string DeviceLabelPrefix = "DeviceLabel_";

        private static NevoResourceManager _singleton;

        private readonly Context _context;
        private readonly string _applicationFolder;
        private readonly string _configFolder;
        private readonly string _epgFolder;
        private readonly string _externalFolder;
        private readonly string _temporaryFolder;

        private NevoResourceManager(Context context)
        {
            _context = context;
            _applicationFolder = context.FilesDir.AbsolutePath;
            _configFolder = CreateFolder(Path.Combine(_applicationFolder, ConfigFolderName));
            _epgFolder = CreateFolder(Path.Combine(_applicationFolder, EPGFolderName));
            // The copy of the configuration the user can reach; the private folder when there is
            // no external storage.
            Java.IO.File external = context.GetExternalFilesDir(null);
            _externalFolder = CreateFolder(external != null ? external.AbsolutePath : _applicationFolder);
            _temporaryFolder = context.CacheDir.AbsolutePath;
        }

        /// <summary>
        /// Null until Initalize has run.
        /// </summary>
        public static NevoResourceManager Singleton
        {
            get { return _singleton; }
        }

        public static void Initalize(Application application)
        {
            _singleton = new NevoResourceManager(application);
        }

        #region Files and folders

        public static string NevoConfigFolder
        {
            get { return Instance._configFolder; }
        }

        public static string NevoEPGFolder
        {
            get { return Instance._epgFolder; }
        }

        public static string ConfigurationFile
        {
            get { return Path.Combine(NevoConfigFolder, ConfigurationFileName); }
        }

        public static string BackupConfigurationFile
        {
            get { return ConfigurationFile + BackupExtension; }
        }

        public static string AppSettingsFile
        {
            get { return Path.Combine(NevoConfigFolder, AppSettingsFileName); }
        }

        /// <summary>
        /// Copies the file to its backup (the same path with ".bak") and returns the backup path;
        /// null when there is no file to back up.
        /// </summary>
        public static string BackupConfiguration(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }
            string backup = path + BackupExtension;
            File.Copy(path, backup, true);
            return backup;
        }

        public string ExternalApplicationFolder
        {
            get { return _externalFolder; }
        }

        public string ApplicationFolder
        {
            get { return _applicationFolder; }
        }

        /// <summary>
        /// Assets are read through ReadAssetsFile; they have no folder on the device.
        /// </summary>
        public string AssetsFolder
        {
            get { return string.Empty; }
        }

        public string ConfigFolder
        {
            get { return _configFolder; }
        }

        public string TemporaryFolder
        {
            get { return _temporaryFolder; }
        }

        public byte[] ReadFileStream(Stream fileStream)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                fileStream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        /// <summary>
        /// The bytes of a file under Assets/ (e.g. "eula.txt", "X12.enc"); null when it is missing.
        /// </summary>
        public byte[] ReadAssetsFile(string fileName)
        {
            try
            {
                using (Stream stream = _context.Assets.Open(fileName))
                {
                    return ReadFileStream(stream);
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("Asset " + fileName + ": " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// The setup map of a brand and device group: the asset "folder/brand_group" (with any
        /// extension); null when there is none.
        /// </summary>
        public byte[] LoadSetupMap(string folder, string brand, string deviceGroup)
        {
            string name = string.Format("{0}_{1}", brand, deviceGroup);
            string file = _context.Assets.List(folder)
                .FirstOrDefault(f => f == name || Path.GetFileNameWithoutExtension(f) == name);
            return file == null ? null : ReadAssetsFile(folder + "/" + file);
        }

        #endregion

        #region Strings

        public static string GetString(int id)
        {
            return Instance._context.Resources.GetString(id);
        }

        /// <summary>
        /// The string resource of that name; empty when there is none.
        /// </summary>
        public static string GetString(string name)
        {
            int id = Instance.GetId(name, "string");
            if (id == 0)
            {
                Debug.WriteLine("No string resource " + name);
                return string.Empty;
            }
            return GetString(id);
        }

        public static int GetInteger(string name)
        {
            return Instance._context.Resources.GetInteger(Instance.GetId(name, "integer"));
        }

        /// <summary>
        /// The short label of a device type letter ("T" gives "TV"); receivers (R and M) share one.
        /// </summary>
        public static string GetDeviceLabel(char deviceType)
        {
            string type = deviceType == 'R' || deviceType == 'M' ? "RM" : deviceType.ToString();
            return GetString(DeviceLabelPrefix + type);
        }

        /// <summary>
        /// The label of a function (key) id: the string "func" + id.
        /// </summary>
        public string GetFunctionLabel(int functionId)
        {
            return GetString(FunctionLabelPrefix + functionId);
        }

        /// <summary>
        /// True when the user's time format has a 12-hour clock.
        /// </summary>
        public static bool Use12Hours
        {
            get { return !CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains("H"); }
        }

        public Context ApplicationContext
        {
            get { return _context; }
        }

        public string GetResourceString(string id)
        {
            return GetString(id);
        }

        /// <summary>
        /// The string array of that name; null when there is none.
        /// </summary>
        public string[] GetResourceArray(string id)
        {
            int resourceId = GetId(id, "array");
            return resourceId == 0 ? null : _context.Resources.GetStringArray(resourceId);
        }

        #endregion

        private static NevoResourceManager Instance
        {
            get
            {
                if (_singleton == null)
                {
                    throw new InvalidOperationException("NevoResourceManager.Initalize has not been called");
                }
                return _singleton;
            }
        }

        private int GetId(string name, string type)
        {
            return string.IsNullOrEmpty(name) ? 0 : _context.Resources.GetIdentifier(name, type, _context.PackageName);
        }

        private static string CreateFolder(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
