using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net.Wifi;
using Android.OS;
using Android.Views;

using com.fentetro.nevo.render;

using FENTETRO.Nevo.Controls.ImportUCEActivities;
using FENTETRO.Nevo.Helpers;
using FENTETRO.Nevo.Services;
using FENTETRO.Nevo.Utils;
using FENTETRO.NevoCommon;
using FENTETRO.Services.Managers;

using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;

namespace FENTETRO.Nevo
{
    /// <summary>
    /// Main activity: hosts the GL view around the application's NevoSmart, forwards pause and
    /// resume to it, initialises the helpers that need an Activity context, keeps the status-bar
    /// service in step with AppSettings.StatusBarOn, applies the orientation lock, and shuts the
    /// application down when it is finished. Rotation is handled in place (ConfigurationChanges),
    /// so the GL surface is kept and NevoSmart only relays out.
    /// </summary>
    [Activity(Label = "NevoSmart", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden)]
    public class NevoSmartActivity : Activity
    {
        private static NevoSmartActivity _instance;
        private GLView _view;

        /// <summary>
        /// The running main activity; null until its OnCreate has run.
        /// </summary>
        public static NevoSmartActivity Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Starts an outside activity (browser, market) from any thread; a missing handler is only
        /// logged.
        /// </summary>
        public void LaunchIntent(Intent intent)
        {
            RunOnUiThread(() =>
            {
                try
                {
                    StartActivity(intent);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("LaunchIntent: " + ex.ToString());
                }
            });
        }

        /// <summary>
        /// Applies the orientation settings: a device-specific orientation wins, as on the splash;
        /// otherwise a locked orientation follows AppSettings.OrientationMode and an unlocked one
        /// follows the sensor.
        /// </summary>
        public void UpdateOrientaionLock()
        {
            RunOnUiThread(() =>
            {
                try
                {
                    ScreenOrientation orientation = DeviceOrientationHelper.GetDeviceOrientation();
                    if (orientation == ScreenOrientation.Unspecified)
                    {
                        if (AppSettings.Instance.OrientationLock)
                            orientation = AppSettings.Instance.OrientationMode == Orientation.Vertical ? ScreenOrientation.Portrait : ScreenOrientation.Landscape;
                        else
                            orientation = ScreenOrientation.Sensor;
                    }
                    RequestedOrientation = orientation;
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("UpdateOrientaionLock: " + ex.ToString());
                }
            });
        }

        /// <summary>
        /// Starts the status-bar remote service when AppSettings.StatusBarOn is set (it posts the
        /// notification for the current room and device), otherwise stops it.
        /// </summary>
        private void UpdateStatusBarService()
        {
            try
            {
                Intent intent = new Intent(this, typeof(NevoForeGroundService));
                if (AppSettings.Instance.StatusBarOn)
                {
                    intent.SetAction(NevoForeGroundService.ACTION_STARTSERVICE);
                    StartService(intent);
                }
                else
                {
                    StopService(intent);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("UpdateStatusBarService: " + ex.ToString());
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            _instance = this;

            RequestWindowFeature(WindowFeatures.NoTitle);
            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);

            // Started from the widget in a fresh process the splash has not loaded anything yet.
            if (NevoSmartApplication.Singleton.InitLoading)
                NevoSmartApplication.Singleton.ApplicationInit();

            NevoWiFiManager.AndroidWifiManager = (WifiManager)GetSystemService(WifiService);
            NevoWiFiManager.ApplicationContext = ApplicationContext;
            SystemInfo.Initialize(this, NevoWiFiManager.WiFiManager);
            UrlHelper.Initialize(this);
            EmailHelper.Initialize(this);

            UpdateOrientaionLock();

            _view = new GLView(this, NevoSmartApplication.Singleton.Nevo);
            SetContentView(_view);
            _view.RequestFocus();

            ExternalResourcesManager.Instance.Start();
            UCEActivityImportManager.Instance.Start();
            UpdateStatusBarService();
        }

        protected override void OnPause()
        {
            base.OnPause();
            _view.Pause();
            // Leaving the app: the settings and the configuration changes still pending are saved.
            AppSettings.Instance.Save();
            if (NevoSmart.IsConfigDirty)
                NevoSmartApplication.Singleton.Nevo.SaveConfigurationInBackground();
            // The status-bar remote shows the current room and device.
            UpdateStatusBarService();
        }

        protected override void OnResume()
        {
            base.OnResume();
            _view.Resume();
        }

        protected override void OnDestroy()
        {
            if (IsFinishing)
            {
                NevoSmartApplication.Singleton.Shutdown();
                if (NevoSmartApplication.Singleton.Nevo != null)
                    NevoSmartApplication.Singleton.Nevo.OnApplicationExit();
            }
            if (_instance == this)
                _instance = null;
            base.OnDestroy();
        }
    }
}
