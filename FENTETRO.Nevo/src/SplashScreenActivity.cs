/*
 * Full-screen splash activity that shows a splash image, starts application initialization on a
 * background task and ticks a 200 ms timer. The splash ends once initialization has stopped
 * loading and at least 3000 ms have passed since the resume that started the timer. On each tick
 * the timer thread posts Run to the UI thread, which acts only after _running turns false. It then
 * checks that a required service package is installed and that the screen is near 1280 pixels on
 * one side. Depending on the result it shows a non-cancelable alert or starts NevoSmartActivity.
 * Static flags keep initialization and orientation setup to once per process.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

using Java.Lang;

using FENTETRO.Nevo;
using FENTETRO.Nevo.Helpers;
using FENTETRO.Nevo.Utils;

using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;
using Timer = System.Timers.Timer;
using FENTETRO.NevoCommon;
using Environment = System.Environment;

namespace FENTETRO.Nevo
{
    /// <summary>
    /// Implements IRunnable so it can post itself through RunOnUiThread. The global layout listener
    /// swaps the splash image by shape, and the dialog click listener handles the missing-package
    /// alert.
    /// </summary>
    [Activity(Label = "NevoSmart")]
    public class SplashScreenActivity : Activity, IRunnable, ViewTreeObserver.IOnGlobalLayoutListener, IDialogInterfaceOnClickListener
    {
        /// <summary>
        /// Milliseconds, compared against the difference in Environment.TickCount.
        /// </summary>
        private const int MaxSplashScreenDisplay = 3000;
        private const int SplashScreenDisplayInterval = 200;

        /// <summary>
        /// Static, so it survives new instances. Once the first resume has started the timer, later
        /// resumes do not launch ApplicationInit again.
        /// </summary>
        private static bool _showed;
        /// <summary>
        /// Static guard so orientation is requested only in the first OnCreate of the process.
        /// </summary>
        private static bool _started;

        /// <summary>
        /// Non-null while an alert is showing. OnResume then returns early so the timer is not
        /// restarted behind the dialog.
        /// </summary>
        private AlertDialog _alertDialog;
        /// <summary>
        /// Written on the timer thread and read on the UI thread in Run; false means the splash
        /// period is over.
        /// </summary>
        private bool _running = true;

        private ImageView _bgView;
        private LinearLayout _layout;

        private int _startTick;
        private Timer _timer;
        private int _width;

        public static bool SplashScreenShowed
        {
            get { return _showed; }
        }

        private void AnimationFinished()
        {
            try
            {
                // When the service package check fails, the alert uses this activity as its click
                // listener, so OnClick handles the OK press.
                if (!AndroidPackageManager.IsPackageInstalled(this, NevoResourceManager.GetString("JavaServicePackageName"), 22))
                {
                    AlertDialog.Builder builder = new AlertDialog.Builder(this);
                    builder.SetTitle(NevoResourceManager.GetString("ProductName"));
                    builder.SetMessage(NevoResourceManager.GetString("UEIQSSDKRequired"));
                    builder.SetCancelable(false);
                    builder.SetPositiveButton(NevoResourceManager.GetString("Bt_OK"), this);
                    _alertDialog = builder.Create();
                    _alertDialog.Show();
                }
                else
                {
                    DisplayMetrics metrics = new DisplayMetrics();
                    this.WindowManager.DefaultDisplay.GetMetrics(metrics);

                    // Warns only when neither dimension is within 80 pixels of 1280. A 1920x1080
                    // screen differs by 640 and 200, so it warns; a 1280x800 screen matches on
                    // width, so it does not.
                    if (System.Math.Abs(metrics.HeightPixels - 1280) > 80 &&
                        System.Math.Abs(metrics.WidthPixels - 1280) > 80)
                    {
                        //shows a warning in case the device doesn't match the screen resolution.
                        AlertDialog.Builder builder = new AlertDialog.Builder(this);
                        builder.SetTitle(NevoResourceManager.GetString("ProductName"));
                        builder.SetMessage(NevoResourceManager.GetString("ScreenResolutionRequired"));
                        builder.SetCancelable(false);
                        // Accepting the warning continues to the main activity anyway.
                        builder.SetPositiveButton(NevoResourceManager.GetString("Bt_OK"), (a, b) =>
                        {
                            try
                            {
                                if (_alertDialog != null)
                                {
                                    _alertDialog.Dismiss();
                                    _alertDialog = null;
                                }

                                Intent intent = null;
                                intent = new Intent(this, typeof(NevoSmartActivity));
                                StartActivity(intent);
                                Finish();
                            }
                            catch (System.Exception ex)
                            {
                                Debug.WriteLine(ex.ToString());
                               
                            }

                        });
                        // The negative button finishes this activity and shuts the application
                        // down: it also finishes any main activity instance and exits the process.
                        builder.SetNegativeButton(NevoResourceManager.GetString("func36"), (a, b) => //close application
                        {
                            if (_alertDialog != null)
                            {
                                _alertDialog.Dismiss();
                                _alertDialog = null;
                            }
                            
                            Finish();
                            NevoSmartApplication.Singleton.Shutdown();
                            NevoSmartActivity.Instance?.Finish();
                            JavaSystem.Exit(0);
                            return;
                        });
                        _alertDialog = builder.Create();
                        _alertDialog.Show();
                    }
                    else
                    {
                        try
                        {
                            Intent intent = null;
                            intent = new Intent(this, typeof(NevoSmartActivity));
                            StartActivity(intent);
                            Finish();
                        }
                        catch (System.Exception ex)
                        {
                            Debug.WriteLine(ex.ToString());
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }

        private void CloseTimer()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        private void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Debug.DebugWriteLine(" ------------------ Splash screen  TIMER------------------------------ ");
            // Both conditions must hold. If the timer started at tick 10000, a tick at 13000 stops
            // it only if InitLoading is false; otherwise ticking continues every 200 ms until
            // loading ends.
            if (!NevoSmartApplication.Singleton.InitLoading && System.Math.Abs(Environment.TickCount - _startTick) >= MaxSplashScreenDisplay)
            {
                Debug.DebugWriteLine(" ------------------ Splash screen  TIMER FINISHED------------------------------");
                _running = false;
                _timer.Stop();
            }

            // Posts every tick, but Run ignores the calls until _running is false. The tick that
            // stops the timer still posts, which triggers AnimationFinished.
            RunOnUiThread(this);
        }

        protected override void OnCreate(Bundle bundle)
        {
            Debug.DebugWriteLine(" ------------------ Splash screen  OnCreate ------------------------------");
            base.OnCreate(bundle);

            // Window features must be requested before SetContentView, so this order is required.
            RequestWindowFeature(WindowFeatures.NoTitle);
            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
            // Settings are loaded before the orientation code below reads AppSettings.Instance.
            AppSettings.InitAppSettings(NevoResourceManager.AppSettingsFile);
            SetContentView(Resource.Layout.SplashScreen);

            _bgView = FindViewById<ImageView>(Resource.Id.Image);
            _layout = FindViewById<LinearLayout>(Resource.Id.Layout);
            // Lets OnGlobalLayout choose the splash image from the layout's actual size.
            _layout.ViewTreeObserver.AddOnGlobalLayoutListener(this);

            _bgView.SetImageResource(Resource.Drawable.splash);
            if (!_started)
            {
                _started = true;
              
                try
                {
                    Debug.WriteLine("Orientation change");
                    ScreenOrientation orientation = DeviceOrientationHelper.GetDeviceOrientation();
                    // Precedence: the helper's orientation if it gives one, then the lock setting
                    // with the view mode, then landscape by default.
                    if (orientation != ScreenOrientation.Unspecified)
                    {
                        this.RequestedOrientation = orientation;
                    }
                    else
                    {
                        if (AppSettings.Instance.OrientationLock)
                        {
                            if (SystemInfo.IsLandscapeViewMode)
                            {
                                RequestedOrientation = ScreenOrientation.Landscape;
                            }
                            else
                            {
                                RequestedOrientation = ScreenOrientation.Portrait;
                                _bgView.SetImageResource(Resource.Drawable.splash_portrait);
                            }
                        }
                        else
                        {
                            RequestedOrientation = ScreenOrientation.Landscape;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Debug.WriteLine(ex.Message);
                }
            }
        }

        protected override void OnDestroy()
        {
            // Disposing the timer stops further ticks from posting Run to a destroyed activity.
            CloseTimer();
            base.OnDestroy();
        }

        /// <summary>
        /// Restarts the timer and the start tick on every resume unless a dialog is already showing,
        /// so the minimum display time is measured again from this point.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (!_showed)
            {
                // Initialization runs off the UI thread; the timer waits on its InitLoading flag.
                Task.Factory.StartNew(() =>
                     {
                         NevoSmartApplication.Singleton.ApplicationInit();
                     });
            }

            if (_alertDialog != null)
                return;

            CloseTimer();
            _running = true;
            Debug.DebugWriteLine(" ------------------ Splash screen ------------------------------");
            _timer = new Timer();
            _timer.Interval = SplashScreenDisplayInterval;
            _timer.Elapsed += _timer_Elapsed;
            _timer.Start();
            // The start tick is taken at each resume, so the 3000 ms minimum counts from the
            // latest resume.
            _startTick = Environment.TickCount;
            _showed = true;
        }

        /// <summary>
        /// Handles the missing-package alert. The null check ensures the market launch and shutdown
        /// run at most once per dialog.
        /// </summary>
        public void OnClick(IDialogInterface dialog, int which)
        {
            try
            {
                if (_alertDialog != null)
                {
                    _alertDialog.Dismiss();
                    _alertDialog = null;
                    // MarketURL is used as a format string, with the package name substituted for
                    // its first placeholder.
                    string url = string.Format(NevoResourceManager.GetString("MarketURL"), NevoResourceManager.GetString("JavaServicePackageName"));
                    Intent myIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                    StartActivity(myIntent);

                    Finish();
                    NevoSmartApplication.Singleton.Shutdown();
                    NevoSmartActivity.Instance?.Finish();
                    JavaSystem.Exit(0);
                }
            }
            catch (System.Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }

        public void OnGlobalLayout()
        {
            try
            {
                // Global layout fires on many passes, so the image is swapped only when the width
                // changes. Wider than tall uses the landscape image; a square layout gets the
                // portrait image.
                if (_layout.Width != _width)
                {
                    _width = _layout.Width;

                    if (_layout.Width > _layout.Height)
                        _bgView.SetImageResource(Resource.Drawable.splash);
                    else
                        _bgView.SetImageResource(Resource.Drawable.splash_portrait);
                }
            }
            catch (System.Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Called on the UI thread via RunOnUiThread.
        /// </summary>
        public void Run()
        {
            if (!_running)
            {
                AnimationFinished();
            }
        }
    }
    
}
