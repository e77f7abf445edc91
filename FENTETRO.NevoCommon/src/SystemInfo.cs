/*
 * Collects device facts once and serves them through static read-only properties. Initialize must
 * run first: it records OS version, model and manufacturer and reads the Android ID and a serial
 * number. Only when the context is an Activity does it also capture the screen size, the first
 * valid Google account email and whether a vibrator exists, and it then logs everything. Until
 * then, or after a failed step, the string properties return empty, the screen is 0x0 and haptic
 * is false. Wi-Fi values come from the injected manager on each read and fall back to empty or
 * false without one.
 */
using Android.App;
using Android.Accounts;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using System;
using System.Drawing;
using FENTETRO.NevoCommon.Interfaces;
using System.Text.RegularExpressions;
using FENTETRO.NevoCommon.Diagnostic;
using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;

namespace FENTETRO.NevoCommon
{
	public class SystemInfo
    {
		/// <summary>
		/// Accepts a local part made of dot-separated runs without spaces or special characters, or
		/// a quoted string, then @, then either a bracketed four-number dotted address or dotted
		/// domain labels ending in two or more letters.
		/// </summary>
		const string EmailRegexPatterns = @"^(([^<>()[\]\\.,;:\s@\""]+(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".+\""))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$";

		private static string _OSVersion = string.Empty;
        private static string _Model = string.Empty;
        private static string _Manufacturer = string.Empty;
		private static string _UniqueId = string.Empty;
        private static string _SerialNumber = string.Empty;
        private static string _userEmail = string.Empty;
        private static System.Drawing.Size _screenSize = new System.Drawing.Size(0, 0);
		private static IWiFiManager _wifiManager = null;
		private static bool _hasHaptic = false;

		/// <summary>
		/// Kept from Initialize so IsLandscapeViewMode can query the window later; only an Activity
		/// yields display data.
		/// </summary>
		private static Context _appContext = null;

        public static void Initialize(Context context, IWiFiManager wifiManager)
        {
            _OSVersion = Build.VERSION.Release;
            _Model = Build.Model;
            _Manufacturer = Build.Manufacturer;
			_appContext = context;
			_wifiManager = wifiManager;

            // If reading the Android ID or any later step throws, the rest is skipped and DebugAll
            // never runs, but the build fields set above keep their values.
            try
            {
                _UniqueId = Settings.Secure.GetString(context.ContentResolver, Settings.Secure.AndroidId);

                #region Exceptionoed block
                try
                {
                    // Calls Java's SystemProperties.get through JNI for the ro.serialno property;
                    // failures here are logged and do not stop the remaining steps.
                    IntPtr cls = JNIEnv.FindClass("android/os/SystemProperties");
                    IntPtr mid = JNIEnv.GetStaticMethodID(cls, "get", "(Ljava/lang/String;)Ljava/lang/String;");
                    IntPtr result = JNIEnv.CallStaticObjectMethod(cls, mid, new JValue(new Java.Lang.String("ro.serialno")));
                    if (result != IntPtr.Zero)
                    {
                        // The wrapper does not take ownership of the returned handle; the value is
                        // cast to a Java string and converted to a .NET string.
                        _SerialNumber = new Java.Lang.Object(result, JniHandleOwnership.DoNotTransfer).JavaCast<Java.Lang.String>().ToString();
                    }
                }
                catch (System.Exception ex)
                {
                    Debug.WriteLine("Reading Serial Number: " + ex.ToString());
                }
                #endregion

                Debug.DebugWriteLine("Serial Number: " + SerialNumber);

                if (_appContext is Activity)
                {
                    IWindowManager windowManager = (_appContext as Android.App.Activity).WindowManager;
                    // Fallback dimensions, used only when the Activity has no window manager.
                    int currentHeight = 1280;
                    int currentWidth = 752;

                    if (windowManager != null)
                    {
                        // The long side is stored as Width and the short side as Height whatever
                        // the orientation, so an 800x1280 portrait display gives Size(1280, 800).
                        currentHeight = Math.Max(windowManager.DefaultDisplay.Width, windowManager.DefaultDisplay.Height);
                        currentWidth = Math.Min(windowManager.DefaultDisplay.Width, windowManager.DefaultDisplay.Height);
                    }

                    _screenSize = new System.Drawing.Size(currentHeight, currentWidth);

                    //Fing user email, if logged in.
                    Account[] accounts = AccountManager.Get(_appContext).GetAccountsByType("com.google");
                    // Keeps the first Google account whose name passes IsEmailValid; if none
                    // passes, Email stays empty.
                    if (accounts != null)
                    {
                        foreach (Android.Accounts.Account account in accounts)
                        {
                            if (IsEmailValid(account.Name))
                            {
                                _userEmail = account.Name;
                                break;
                            }
                        }
                    }

                    try
                    {
						// If the service is missing, vibrator is null and the next line throws;
						// the catch leaves _hasHaptic false.
						Java.Lang.Object vibrator = _appContext.GetSystemService(Context.VibratorService) as Android.OS.Vibrator;

						// hasVibrator is looked up by name on the vibrator's Java class and
						// invoked through JNI.
						IntPtr method = JNIEnv.GetMethodID(vibrator.Class.Handle, "hasVibrator", "()Z" );
						_hasHaptic = JNIEnv.CallBooleanMethod(vibrator.Handle, method);
                    }
                    catch (System.Exception ex)
                    {
						Debug.WriteLine(ex.ToString());
					}
                }

                DebugAll();
            }
			catch (System.Exception ex)
			{
				Debug.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Identifying values go through DebugWriteLine, while OS, hardware, screen and haptic
		/// details go through WriteLine.
		/// </summary>
		static void DebugAll()
        {
			Debug.DebugWriteLine(string.Format("------- SystemInfo: Email: {0}", _userEmail));
			Debug.DebugWriteLine(string.Format("------- SystemInfo: IP: {0}", IPAddress));
			Debug.DebugWriteLine(string.Format("------- SystemInfo: MAC: {0}", MAC));
			Debug.DebugWriteLine(string.Format("------- SystemInfo: Serial: {0}", SerialNumber));
			Debug.DebugWriteLine(string.Format("------- SystemInfo: UniqueId: {0}", UniqueIdentifier));

            Debug.WriteLine(string.Format("------- SystemInfo: OS: {0}", OSVersion));
            Debug.WriteLine(string.Format("------- SystemInfo: Model: {0}", Model));
            Debug.WriteLine(string.Format("------- SystemInfo: Manufacture: {0}", Manufacturer));
            Debug.WriteLine(string.Format("------- SystemInfo: Screen: {0}x{1}", _screenSize.Width, _screenSize.Height));
			Debug.WriteLine(string.Format("------- SystemInfo: Haptic: {0}", _hasHaptic));
        }

		public static string Email
		{
			get
			{
				return _userEmail;
			}
		}

		public static bool HasHaptic
		{
			get
			{
				return _hasHaptic;
			}
		}

		public static string IPAddress
		{
			get
			{
				string ip = string.Empty;

				if (_wifiManager != null)
				{
					ip = _wifiManager.IPAddress;
				}

				return ip;
			}
		}

		/// <summary>
		/// Reads the current display on each call instead of the cached size. Returns true when the
		/// context is not an Activity, has no window manager or the read throws, and false when
		/// width equals height.
		/// </summary>
		public static bool IsLandscapeViewMode
		{
			get
			{
				bool isLandscape = true;

				try
				{
					if (_appContext is Activity)
					{
						IWindowManager windowManager = (_appContext as Android.App.Activity).WindowManager;
						if (windowManager != null)
						{
							isLandscape = windowManager.DefaultDisplay.Width > windowManager.DefaultDisplay.Height;
						}
					}
				}
				catch (System.Exception ex)
				{
					Debug.WriteLine(ex.ToString());
				}

				return isLandscape;
			}
		}

        public static bool IsWiFiEnabled
        {
            get
            {
                bool isWiFiEnabled = false;

                if (_wifiManager != null)
                {
                    isWiFiEnabled = _wifiManager.IsWiFiEnabled;
                }

                return isWiFiEnabled;
            }
        }

        public static string MAC
        {
            get
            {
                string mac = string.Empty;

                if (_wifiManager != null)
                {
                    mac = _wifiManager.MACAddress;
                }

                return mac;
            }
        }

        public static string Manufacturer
        {
            get
            {
                return _Manufacturer;
            }
        }

        public static string Model
        {
            get
            {
                return _Model;
            }
        }

        public static string OSVersion
        {
            get
            {
                return _OSVersion;
            }
        }

        public static System.Drawing.Size Screen
        {
            get
            {
                return new System.Drawing.Size(_screenSize.Width, _screenSize.Height);
            }
        }

        public static string SerialNumber
        {
            get
            {
                return _SerialNumber;
            }
        }

        public static string SSID
        {
            get
            {
                string ssid = string.Empty;

                if (_wifiManager != null)
                {
					ssid = _wifiManager.SSID;
                }

                return ssid;
            }
        }

		public static string UniqueIdentifier
        {
            get
            {
				return _UniqueId;
            }
        }

		/// <summary>
		/// Null or empty input returns false without building a regex; otherwise a new Regex is
		/// built from EmailRegexPatterns on each call.
		/// </summary>
		public static bool IsEmailValid(string email)
		{
			bool isValid = false;

			if (!string.IsNullOrEmpty(email))
			{
				Regex regex = new Regex(EmailRegexPatterns);
				isValid = regex.IsMatch(email);
			}

			return isValid;
		}

		public static void DisableIdleLock()
        {
        }

        public static void EnableIdleLock()
        {
        }

    }
}
