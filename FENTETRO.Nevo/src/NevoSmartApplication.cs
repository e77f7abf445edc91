/*
 * Android application object that keeps one process-wide instance and, on creation, sets up
 * logging and starts a background IP device search. Wake and multicast locks are held while that
 * search runs. The configuration loads lazily and only once: the main file first, then a backup
 * file, then a default template. The loaded configuration seeds the NevoSmart object. Home-screen
 * widget presses send an IR macro on a worker thread, which shares _function, _widgetDevice and
 * _threadWidget with the request method. OnCreate must run before ApplicationInit, and
 * ApplicationInit before Nevo, CurrentDevice or CurrentRoom are read.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using Android.OS;
using Android.App;
using Android.Net.Wifi;
using Android.Content.PM;
using Android.Appwidget;
using Android.Runtime;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Nevo.Actions;
using FENTETRO.Nevo.Helpers;
using FENTETRO.NevoSmart.Tools.IpDiscovery;
using FENTETRO.NevoSmart.Tools.IpDiscovery.Abstract;
using global::NevoSmart.Android.Utils;
using FENTETRO.Nevo.Services;
using Config = FENTETRO.Nevo.Config;
using OSObject = Java.Lang.Object;
using Content = Android.Content;
using JavaFile = Java.IO.File;
using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;
using FENTETRO.Services;
using FENTETRO.Nevo.Controls.ImportUCEActivities;
using static FENTETRO.NevoSmart.Tools.IpDiscovery.Delegates;

namespace FENTETRO.Nevo
{
    /// <summary>
    /// The platform creates this object once per process; other code reaches it through the static
    /// Singleton, which is set in OnCreate.
    /// </summary>
    public class NevoSmartApplication : Application
    {
        private const string LogFileName = "NevoLog.txt";
        private const string LogFolder = "logs";
        /// <summary>
        /// Command text handed from SendIRFromScreenWidget to ThreadSendIR; the worker sets it back
        /// to empty when it finishes.
        /// </summary>
        private string _function = string.Empty;
        /// <summary>
        /// Starts true and becomes false after the first ApplicationInit run, so later calls skip
        /// loading.
        /// </summary>
        private bool _initLoading = true;
        private static NevoSmartApplication _singleton;
        private Config.Configuration _config;
        private NevoSmart _nevo;
        /// <summary>
        /// Non-null while a widget send is running; SendIRFromScreenWidget starts no new send until
        /// the worker clears it.
        /// </summary>
        private Thread _threadWidget;
        /// <summary>
        /// Cached widget target; it is looked up again only when the setting names a different
        /// registration number.
        /// </summary>
        private Config.Device _widgetDevice;
        /// <summary>
        /// Created in DiscoverIpDevices and released and disposed in DiscoveryFinished.
        /// </summary>
        private PowerManager.WakeLock _powerLock;
        private WifiManager.MulticastLock _multicastLock;

        #region Contructor

        public NevoSmartApplication(IntPtr ptr, JniHandleOwnership owner) 
            : base(ptr, owner)
		{ }

        #endregion

        #region Properties

        /// <summary>
        /// Null until OnCreate runs.
        /// </summary>
        public static NevoSmartApplication Singleton
        {
            get
            {
                return _singleton;
            }
        }

        public Config.Configuration AppConfiguration
        {
            get { return _config; }
        }

        /// <summary>
        /// Reads through _nevo, so it dereferences null until ApplicationInit has built the
        /// NevoSmart object.
        /// </summary>
        public Config.Device CurrentDevice
        {
            get { return _nevo.CurrentDevice; }
        }

        public Config.Room CurrentRoom
        {
            get { return _nevo.CurrentRoom; }
        }

        public bool InitLoading
        {
            get { return _initLoading; }
        }

        public NevoSmart Nevo
        {
            get { return _nevo; }
        }

        /// <summary>
        /// Returns the package VersionName, or an empty string when the lookup returns null or
        /// throws; the error is logged.
        /// </summary>
        public static string ProductVersion
        {
            get
            {
                try
                {
                    PackageInfo pkgInf = Singleton.PackageManager.GetPackageInfo(Singleton.PackageName, 0);
                    if (pkgInf != null)
                        return pkgInf.VersionName;
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Get Version: " + ex.ToString());
                }
                return string.Empty;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// The locks are acquired just before Discover and released only in DiscoveryFinished. When
        /// the Wi-Fi service is null, the wake lock is created but not acquired, and no discovery
        /// starts.
        /// </summary>
        private void DiscoverIpDevices()
        {
            WifiManager wifi = (WifiManager)GetSystemService(WifiService);
            PowerManager pm = (PowerManager)GetSystemService(Content.Context.PowerService);
            _powerLock = pm.NewWakeLock(Android.OS.WakeLockFlags.Partial, "Before IP devices discovering");
            if (wifi != null)
            {
                _multicastLock = wifi.CreateMulticastLock("Multicast lock");
                DeviceLocator d = new DeviceLocator("my_nevo", "nevosmart", new IpToMacResolver(), new AzureStringToSignHasher());
                // The handler is attached before Discover so a completion raised during the call
                // is not missed.
                d.DiscoveryFinished += DiscoveryFinished;
                _multicastLock.Acquire();
                _powerLock.Acquire();
                d.Discover();
            }
        }

        /// <summary>
        /// Ignores the discovery results and only releases and disposes the two locks acquired
        /// before Discover.
        /// </summary>
        private void DiscoveryFinished(object sender, bool devicesFound, bool restCallSuccessfull, List<IpDeviceBase> devices, bool trackResult)
        {
            _multicastLock.Release();
            _powerLock.Release();

            _multicastLock.Dispose();
            _powerLock.Dispose();
        }

        #endregion

        #region Thread

        /// <summary>
        /// Body of the widget send thread. The finally block always clears the sending flag,
        /// refreshes the widget, drops the thread reference and empties the command, so a failed
        /// send still frees the widget for the next press.
        /// </summary>
        private void ThreadSendIR()
        {
            if (_widgetDevice != null)
            {
                try
                {
                    AudioHelper.AudioClick();
                    Debug.DebugWriteLine("NevoSmart Screen Widget: " + _widgetDevice.Label + " - " + _function);
                    NevoActionManager.Singleton.SendIRMacro(_widgetDevice, _function);
                    // Keeps the sending state visible for half a second after the macro call,
                    // before the finally clears it.
                    Thread.Sleep(500);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
                finally
                {
                    NevoMiniRemoteWidget.SendingIR = false;
                    UpdateScreenWidget();
                    _threadWidget = null;
                    _function = string.Empty;
                }
            }
        }

        #endregion
        
        #region Methods

        /// <summary>
        /// Does the setup work only while _initLoading is true, so repeated calls from activities
        /// or the widget are cheap.
        /// </summary>
        public void ApplicationInit()
        {
            Debug.WriteLine("NevoSmart Application init...");

            if (_initLoading)
            {
                // A failure anywhere in this setup block is logged, and the configuration load
                // below still runs.
                try
                {
                    JavaServicesManager.InitJavaServicesManager(this);

                    SetupManager SetupMgr = SetupManager.Singleton;
                    SetupMgr.Language = "En";
                    SetupMgr.OEMId = Resources.GetString(Resource.String.OEM_ID);
                    SetupMgr.OnlineURL = Resources.GetString(Resource.String.APP_Server_URL);
                    SetupMgr.ReportingURL = Resources.GetString(Resource.String.Reporting_URL);
                    SetupMgr.ProductCode = Resources.GetString(Resource.String.PRODUCT_Code);
                    SetupMgr.EncryptionVector = Resources.GetString(Resource.String.Encryption_IV);
                    FENTETRO.Services.EPG.RoviEpgRestManager.BaseUrl = Resources.GetString(Resource.String.EPG_Server_URL);

                    NevoStringManager.InitStringManager(NevoResourceManager.Singleton);
                    Config.StringResourcesManager.InitStringManager(NevoResourceManager.Singleton);

                    NevoActionManager.Singleton.Start();
                    AppSettings.InitAppSettings(NevoResourceManager.AppSettingsFile);

                    AudioHelper.Initialize(this);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
                
                //-------------
                // Load configuration with full content from storage
                //-------------

                Config.Config.Context = this;
                string filePath = NevoResourceManager.ConfigurationFile;
                // Must be null here. Reset configuration from other Activity
                if (_config == null) 
                {
                    // No saved file: settings are reset and the default template is used.
                    if (!File.Exists(filePath))
                    {
                        try
                        {
                            AppSettings.Instance.Reset();
                            _config = Config.Templates.CreateDefaultConfiguration();
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine(ex.ToString());
                        }
                    }
                    else
                    {
                        try
                        {
                            // Copies the current file to Nevo_Now.xml in the external folder,
                            // overwriting any older copy, before it is parsed; a failed copy does
                            // not stop the load.
                            string copyFilePath = Path.Combine(NevoResourceManager.Singleton.ExternalApplicationFolder, "Nevo_Now.xml");
                            File.Copy(filePath, copyFilePath, true);
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine("Creating backup configuration: "  + ex.ToString());
                        }
                        try
                        {
                            Debug.DebugWriteLine("Init loading configuration: " + filePath);
                            using (Stream declFileStream = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite))
                            {
                                _config = Config.Configuration.Load(declFileStream);
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine(ex.ToString());

                            // If configuration not opened, try in backup configuration
                            filePath = NevoResourceManager.BackupConfigurationFile;
                            if (File.Exists(filePath))
                            {
                                try
                                {
                                    Debug.DebugWriteLine("Loading BACKUP configuration: " + filePath);
                                    using (Stream declFileStream = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite))
                                    {
                                        _config = Config.Configuration.Load(declFileStream);
                                    }
                                }
                                catch (Exception ex2)
                                {
                                    Debug.WriteLine(ex2.ToString());
                                }
                            }
                        }
                    }

                    // Last resort when every load attempt failed. This call is not wrapped in try,
                    // so an exception here leaves the method.
                    if (_config == null)
                    {
                        AppSettings.Instance.Reset();
                        _config = Config.Templates.CreateDefaultConfiguration();
                    }

                    // Built only on the path that loaded or created a configuration in this call.
                    _nevo = new NevoSmart(_config);
                }
                // Cleared even when loading fell back to defaults, so init is never retried.
                _initLoading = false;
            }
            Debug.WriteLine("NevoSmartApplication init done!...");
        }

        /// <summary>
        /// Publishes the singleton first, so later code can use it. The log path is set before the
        /// first log line, and resources are initialised before discovery starts.
        /// </summary>
        public override void OnCreate()
        {
            base.OnCreate();
            _singleton = this;
            // Creates or opens a private app folder for the log file; if it is null, logging keeps
            // its default target.
            JavaFile jf = GetDir(LogFolder, Content.FileCreationMode.Private);
            if (jf != null)
            {
                Debug.SetLogFilePath(new JavaFile(jf, LogFileName).AbsolutePath);
                Debug.DebugTag = "FENTETRO.NevoSmart";
                Debug.WriteLine("NevoSmart starts...");
            }

            NevoResourceManager.Initalize(this);
            DiscoverIpDevices();
        }

        public override void OnLowMemory()
        {
            Debug.WriteLine("?????????? Low Memory Warning ????????????????????");
            base.OnLowMemory();
        }

        /// <summary>
        /// Returns true only when a send thread was started. It returns false when a send is
        /// already running, there is no configuration, no device is found, the device has no code
        /// set, or an exception occurs.
        /// </summary>
        public bool SendIRFromScreenWidget(string command)
        {
            bool retValue = false;
            try
            {
                if (_initLoading)
                {
                    ApplicationInit();
                }
                if (_threadWidget == null && _config != null)
                {
                    // A setting of -1 means the widget follows the current device; any other value
                    // is a device registration number looked up in the configuration.
                    int widgetDeviceId = AppSettings.Instance.HomeScreenWidget;
                    if (widgetDeviceId == -1)
                    {
                        _widgetDevice = CurrentDevice;
                    }
                    else if (_widgetDevice == null || _widgetDevice.RegistrationNumber != widgetDeviceId)
                    {
                        _widgetDevice = _config.FindDevice(widgetDeviceId);
                    }
                    // A device without a code set cannot send IR, so nothing starts.
                    if (_widgetDevice != null && !string.IsNullOrEmpty(_widgetDevice.CodeSet))
                    {
                        retValue = true;
                        _function = command;
                        // The sending flag is set and the widget redrawn before the thread starts,
                        // so the widget shows the busy state while the macro runs.
                        NevoMiniRemoteWidget.SendingIR = true;
                        UpdateScreenWidget();
                        _threadWidget = new Thread(ThreadSendIR);
                        _threadWidget.Priority = System.Threading.ThreadPriority.AboveNormal;
                        _threadWidget.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
            return retValue;
        }

        /// <summary>
        /// Stops the resource, audio, action and import managers, then disposes the Java services
        /// manager.
        /// </summary>
        public void Shutdown()
        {
            ExternalResourcesManager.Instance.Stop();
            AudioHelper.Shutdown();
            NevoActionManager.Singleton.Stop();
            UCEActivityImportManager.Instance.Stop();
            JavaServicesManager.Singleton.Dispose();
        }

        /// <summary>
        /// Redraws every placed mini-remote widget; failures are only logged, which lets the worker
        /// thread call it from its finally block.
        /// </summary>
        public void UpdateScreenWidget()
        {
            try
            {
                AppWidgetManager awm = AppWidgetManager.GetInstance(this.ApplicationContext);
                // An instance is created only to get its Java class for the component name.
                int[] widgetIDs = awm.GetAppWidgetIds(new Content.ComponentName(this, new NevoMiniRemoteWidget().Class));
                // With no widget placed, the update call is skipped.
                if (widgetIDs != null && widgetIDs.Length > 0)
                {
                    NevoMiniRemoteWidget.UpdateWidgets(this, awm, widgetIDs);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }

        #endregion
    }
}
