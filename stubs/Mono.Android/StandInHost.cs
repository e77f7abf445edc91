// Stand-in of the Android system services behind Mono.Android (ActivityManager, PackageManager,
// ServiceManager, window, settings): one public static class that the Host program and the
// replacement services configure and drive. Not an Android API; it has no counterpart on a device.
//
// Public hooks:
//  - device and app settings (package name, version, folders, screen, Wi-Fi address, serial...)
//  - RegisterService: a replacement service registers its IBinder under a package name (and
//    optionally an action or class name); Context.BindService finds it there, and
//    PackageManager.GetPackageInfo lists the package as installed.
//  - CreateApplication / LaunchActivity / PressBack / PauseTop / ResumeTop / SendBroadcast /
//    AddAppWidget: what the system does to the app's components; they run on the main looper
//    when the host runs one (Looper.PrepareMainLooper + Looper.Loop), else at once.
//  - DispatchTouchEvent / DispatchKeyEvent / TypeText / DescribeScreen, Dialogs (press a button
//    with GetButton(which).PerformClick()), Notifications, AppWidgets (RemoteViews.PerformClick).
//  - Out (user-visible lines: dialogs, toasts, notifications, outside intents) and LogOut (Log).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.Runtime
{
	public static class StandInHost
	{
		#region Settings
		public static string PackageName = "com.fentetro.NevoSmart";
		public static int VersionCode = 1;
		public static string VersionName = "1.0";
		/// <summary>Folder that holds the app's Resources/ and Assets/ (the project folder).</summary>
		public static string AppDirectory = Directory.GetCurrentDirectory();
		/// <summary>The app's private data folder (GetDir, FilesDir, CacheDir live below it).</summary>
		public static string DataDirectory = Path.Combine(Path.GetTempPath(), "standin-android", "data");

		public static string Manufacturer = "StandIn";
		public static string Model = "NevoSmart Host";
		public static string OSRelease = "4.4.2";
		public static int SdkInt = 19;
		public static string AndroidId = "5a3d1e7c9b2f4680";
		public static readonly Dictionary<string, string> SystemProperties = new Dictionary<string, string> { { "ro.serialno", "STANDIN00000001" } };
		public static bool HasVibrator = false;
		/// <summary>Names of the Google accounts on the device (AccountManager).</summary>
		public static readonly List<string> GoogleAccounts = new List<string>();

		/// <summary>Screen size in landscape (the longer side first).</summary>
		public static int ScreenLong = 1280;
		public static int ScreenShort = 800;
		public static float Density = 1f;
		public static int DensityDpi = 160;
		static bool _portrait;

		public static bool WifiEnabled = true;
		/// <summary>Address the Wi-Fi manager reports; the environment variable ANDROID_WIFI_IP sets it.</summary>
		public static string WifiIpAddress = Environment.GetEnvironmentVariable("ANDROID_WIFI_IP") ?? "127.0.0.1";
		public static string WifiSsid = Environment.GetEnvironmentVariable("ANDROID_WIFI_SSID") ?? "StandInWiFi";
		public static string WifiBssid = "02:00:00:00:00:01";
		public static string WifiMacAddress = "02:00:00:00:00:00";

		/// <summary>User-visible lines (dialogs, toasts, notifications, intents to other apps).</summary>
		public static TextWriter Out = Console.Out;
		/// <summary>Log output (logcat).</summary>
		public static TextWriter LogOut = Console.Error;

		public static void Print(string line)
		{
			var o = Out;
			if (o == null) return;
			lock (o) { o.WriteLine(line); o.Flush(); }
		}

		internal static void Log(string line)
		{
			var o = LogOut;
			if (o == null) return;
			lock (o) { o.WriteLine(line); o.Flush(); }
		}

		/// <summary>Raised by JavaSystem.Exit before the process ends.</summary>
		public static event Action<int> Exiting;

		internal static void RaiseExiting(int status)
		{
			var h = Exiting;
			if (h != null) h(status);
		}

		/// <summary>Raised for an exception that escapes a message on the main looper; default: logged.</summary>
		public static event Action<System.Exception> UncaughtException;

		internal static void ReportUncaught(System.Exception e)
		{
			var h = UncaughtException;
			if (h != null) h(e);
			else Log("E/AndroidRuntime: " + e);
		}
		#endregion

		#region Screen
		public static bool IsPortrait { get { return _portrait; } }
		public static int ScreenWidth { get { return _portrait ? ScreenShort : ScreenLong; } }
		public static int ScreenHeight { get { return _portrait ? ScreenLong : ScreenShort; } }

		internal static void ApplyOrientation(ScreenOrientation o)
		{
			bool portrait = _portrait;
			switch (o)
			{
				case ScreenOrientation.Portrait:
				case ScreenOrientation.ReversePortrait:
				case ScreenOrientation.SensorPortrait:
					portrait = true;
					break;
				case ScreenOrientation.Landscape:
				case ScreenOrientation.ReverseLandscape:
				case ScreenOrientation.SensorLandscape:
					portrait = false;
					break;
			}
			if (portrait != _portrait)
			{
				_portrait = portrait;
				Print("[screen] orientation " + (portrait ? "portrait" : "landscape") + " " + ScreenWidth + "x" + ScreenHeight);
				foreach (var a in Activities)
					a.RelayoutWindow();
			}
		}
		#endregion

		#region Main thread
		/// <summary>Runs on the main looper when one exists and this is another thread; else at once.</summary>
		public static void RunOnMain(Action action)
		{
			var main = Looper.MainLooper;
			if (main == null || main.IsCurrentThread)
				action();
			else
				new Handler(main).Post(action);
		}

		/// <summary>Queues on the main looper when one exists (even from the main thread); else runs at once.</summary>
		public static void PostToMain(Action action)
		{
			var main = Looper.MainLooper;
			if (main == null)
				action();
			else
				new Handler(main).Post(action);
		}
		#endregion

		#region Packages and bound services
		class Registration
		{
			public string Package;
			public string Name;
			public IBinder Binder;
		}

		static readonly List<Registration> _services = new List<Registration>();
		static readonly Dictionary<string, PackageInfo> _packages = new Dictionary<string, PackageInfo>();

		/// <summary>
		/// Registers a bound service's binder. name may be null (any bind to the package), an
		/// intent action or a class name. The package counts as installed from then on (with the
		/// given version unless it was installed already).
		/// </summary>
		public static void RegisterService(string packageName, string name, IBinder binder, int versionCode = 1, string versionName = "1.0")
		{
			lock (_services)
			{
				_services.RemoveAll(r => r.Package == packageName && r.Name == name);
				_services.Add(new Registration { Package = packageName, Name = name, Binder = binder });
			}
			lock (_packages)
				if (!_packages.ContainsKey(packageName))
					_packages[packageName] = new PackageInfo(packageName, versionCode, versionName);
		}

		public static void UnregisterService(string packageName, string name)
		{
			lock (_services)
				_services.RemoveAll(r => r.Package == packageName && r.Name == name);
		}

		internal static PackageInfo FindPackage(string packageName)
		{
			if (packageName == PackageName)
				return new PackageInfo(PackageName, VersionCode, VersionName);
			lock (_packages)
			{
				PackageInfo p;
				return _packages.TryGetValue(packageName ?? string.Empty, out p) ? p : null;
			}
		}

		/// <summary>The registered binder an intent names: exact action or class first, then the package's default.</summary>
		internal static IBinder FindService(Intent intent, out ComponentName component)
		{
			component = null;
			string pkg = intent.Package ?? (intent.Component != null ? intent.Component.PackageName : null);
			string cls = intent.Component != null ? intent.Component.ClassName : null;
			string action = intent.Action;
			lock (_services)
			{
				var candidates = _services.Where(r => pkg == null || r.Package == pkg).ToList();
				var hit = candidates.FirstOrDefault(r => r.Name != null && (r.Name == cls || r.Name == action))
					?? (pkg != null ? candidates.FirstOrDefault(r => r.Name == null) : null);
				if (hit == null)
					return null;
				component = new ComponentName(hit.Package, hit.Name ?? cls ?? action ?? hit.Package);
				return hit.Binder;
			}
		}
		#endregion

		#region App types
		/// <summary>Finds an app type by full name in the loaded assemblies.</summary>
		public static Type FindType(string fullName)
		{
			if (string.IsNullOrEmpty(fullName))
				return null;
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = null;
				try { t = asm.GetType(fullName, false); } catch { }
				if (t != null)
					return t;
			}
			return null;
		}

		internal static IEnumerable<Type> AppTypes()
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (asm == typeof(StandInHost).Assembly || asm.IsDynamic)
					continue;
				Type[] types;
				try { types = asm.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				catch { continue; }
				foreach (var t in types)
					yield return t;
			}
		}

		/// <summary>Creates a component the way the runtime does: default constructor, else (IntPtr, JniHandleOwnership).</summary>
		internal static object Instantiate(Type type)
		{
			var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null)
				return ctor.Invoke(null);
			ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
			if (ctor != null)
				return ctor.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer });
			throw new MissingMethodException(type.FullName + " has no default or (IntPtr, JniHandleOwnership) constructor");
		}
		#endregion

		#region Application
		static Application _application;

		public static Application Application { get { return _application; } }

		/// <summary>Creates the Application class (the manifest's android:name) and calls OnCreate.</summary>
		public static Application CreateApplication(Type type)
		{
			Directory.CreateDirectory(DataDirectory);
			var app = (Application)Instantiate(type ?? typeof(Application));
			_application = app;
			app.OnCreate();
			return app;
		}

		internal static Application EnsureApplication()
		{
			if (_application == null)
			{
				_application = new Application();
			}
			return _application;
		}
		#endregion

		#region Activities
		static readonly List<Activity> _activities = new List<Activity>();

		/// <summary>The activity stack, bottom first.</summary>
		public static IList<Activity> Activities { get { lock (_activities) return _activities.ToList(); } }

		public static Activity TopActivity { get { lock (_activities) return _activities.LastOrDefault(); } }

		/// <summary>Intents for other apps (browser, mail, market, settings...). Return true to take one over; default: printed.</summary>
		public static Func<Intent, bool> ExternalActivityHandler;

		/// <summary>Raised when the last activity finished.</summary>
		public static event Action TaskEmpty;

		public static void LaunchActivity(Type activityType, Intent intent = null)
		{
			if (intent == null)
				intent = new Intent(EnsureApplication(), activityType);
			PostToMain(() => DoLaunch(activityType, intent));
		}

		internal static void StartActivity(Context from, Intent intent)
		{
			if (intent == null)
				throw new ArgumentNullException("intent");
			var type = intent.ComponentType;
			if (type != null && typeof(Activity).IsAssignableFrom(type))
			{
				PostToMain(() => DoLaunch(type, intent));
				return;
			}
			var h = ExternalActivityHandler;
			if (h != null && h(intent))
				return;
			Print("[intent] start activity " + intent.Describe());
		}

		static void DoLaunch(Type type, Intent intent)
		{
			Activity prev = TopActivity;
			bool singleTop = (intent.Flags & (ActivityFlags.SingleTop | ActivityFlags.BroughtToFront | ActivityFlags.ReorderToFront)) != 0;
			if (singleTop)
			{
				Activity existing;
				lock (_activities) existing = _activities.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
				if (existing != null)
				{
					if (existing != prev)
					{
						if (prev != null) prev.PerformPause();
						lock (_activities) { _activities.Remove(existing); _activities.Add(existing); }
						existing.PerformNewIntent(intent);
						existing.PerformRestartIfStopped();
						existing.PerformResume();
						if (prev != null) prev.PerformStop();
					}
					else
					{
						existing.PerformNewIntent(intent);
						existing.PerformRestartIfStopped();
						existing.PerformResume();
					}
					return;
				}
			}
			if (prev != null)
				prev.PerformPause();
			var activity = (Activity)Instantiate(type);
			activity.Attach(intent);
			lock (_activities) _activities.Add(activity);
			try
			{
				activity.PerformCreate(null);
				if (!activity.IsFinishing)
				{
					activity.PerformStart();
					activity.PerformResume();
				}
			}
			catch (System.Exception e)
			{
				ReportUncaught(e);
			}
			if (prev != null && !prev.IsDestroyed)
				prev.PerformStop();
		}

		internal static void FinishActivity(Activity activity)
		{
			PostToMain(() =>
			{
				bool wasTop = TopActivity == activity;
				bool present;
				lock (_activities) present = _activities.Remove(activity);
				if (!present)
					return;
				activity.PerformPause();
				if (wasTop)
				{
					var top = TopActivity;
					if (top != null)
					{
						top.PerformRestartIfStopped();
						top.PerformResume();
					}
				}
				activity.PerformStop();
				activity.PerformDestroy();
				if (TopActivity == null)
				{
					Print("[activity] no activity left");
					var h = TaskEmpty;
					if (h != null) h();
				}
			});
		}

		/// <summary>The Back key: an open dialog first, then the top activity.</summary>
		public static void PressBack()
		{
			PostToMain(() =>
			{
				var d = Dialogs.LastOrDefault();
				if (d != null)
				{
					if (d.IsCancelable)
						d.Cancel();
					return;
				}
				var top = TopActivity;
				if (top != null)
					top.OnBackPressed();
			});
		}

		/// <summary>Screen off / home: the top activity pauses and stops.</summary>
		public static void PauseTop()
		{
			PostToMain(() => { var t = TopActivity; if (t != null) { t.PerformPause(); t.PerformStop(); } });
		}

		public static void ResumeTop()
		{
			PostToMain(() => { var t = TopActivity; if (t != null) { t.PerformRestartIfStopped(); t.PerformResume(); } });
		}
		#endregion

		#region Dialogs and notifications
		static readonly List<Dialog> _dialogs = new List<Dialog>();

		/// <summary>Dialogs on screen, oldest first.</summary>
		public static IList<Dialog> Dialogs { get { lock (_dialogs) return _dialogs.ToList(); } }

		internal static void DialogShown(Dialog d) { lock (_dialogs) { _dialogs.Remove(d); _dialogs.Add(d); } }
		internal static void DialogGone(Dialog d) { lock (_dialogs) _dialogs.Remove(d); }

		static readonly SortedDictionary<string, Notification> _notifications = new SortedDictionary<string, Notification>();

		/// <summary>Notifications in the status bar, by "tag:id".</summary>
		public static IDictionary<string, Notification> Notifications { get { lock (_notifications) return new Dictionary<string, Notification>(_notifications); } }

		internal static void Notify(string tag, int id, Notification n)
		{
			lock (_notifications) _notifications[(tag ?? "") + ":" + id] = n;
			Print("[notification " + id + "] " + n.Describe());
		}

		internal static void CancelNotification(string tag, int id)
		{
			bool removed;
			lock (_notifications) removed = _notifications.Remove((tag ?? "") + ":" + id);
			if (removed)
				Print("[notification " + id + "] removed");
		}
		#endregion

		#region Services
		static readonly Dictionary<Type, Service> _started = new Dictionary<Type, Service>();
		static int _startId;

		/// <summary>The app's services that run now.</summary>
		public static IList<Service> Services { get { lock (_started) return _started.Values.ToList(); } }

		internal static ComponentName StartService(Context from, Intent intent)
		{
			var type = intent.ComponentType;
			if (type == null || !typeof(Service).IsAssignableFrom(type))
			{
				Print("[intent] start service " + intent.Describe());
				return null;
			}
			PostToMain(() =>
			{
				var s = GetOrCreateService(type);
				int id = Interlocked.Increment(ref _startId);
				try { s.OnStartCommand(intent, 0, id); }
				catch (System.Exception e) { ReportUncaught(e); }
			});
			return new ComponentName(PackageName, type.FullName);
		}

		static Service GetOrCreateService(Type type)
		{
			Service s;
			lock (_started)
			{
				if (_started.TryGetValue(type, out s))
					return s;
				s = (Service)Instantiate(type);
				_started[type] = s;
			}
			s.OnCreate();
			return s;
		}

		internal static bool StopService(Type type)
		{
			Service s;
			lock (_started)
			{
				if (type == null || !_started.TryGetValue(type, out s))
					return false;
				_started.Remove(type);
			}
			PostToMain(() => { try { s.OnDestroy(); } catch (System.Exception e) { ReportUncaught(e); } });
			return true;
		}

		static readonly Dictionary<IServiceConnection, ComponentName> _connections = new Dictionary<IServiceConnection, ComponentName>();

		internal static bool BindService(Context from, Intent intent, IServiceConnection conn)
		{
			ComponentName name;
			IBinder binder = FindService(intent, out name);
			if (binder == null)
			{
				var type = intent.ComponentType;
				if (type != null && typeof(Service).IsAssignableFrom(type))
				{
					var s = GetOrCreateService(type);
					binder = s.OnBind(intent);
					name = new ComponentName(PackageName, type.FullName);
				}
			}
			if (binder == null)
			{
				Log("W/ActivityManager: Unable to start service " + intent.Describe() + ": not found");
				return false;
			}
			lock (_connections) _connections[conn] = name;
			PostToMain(() => conn.OnServiceConnected(name, binder));
			return true;
		}

		internal static void UnbindService(IServiceConnection conn)
		{
			lock (_connections)
				if (!_connections.Remove(conn))
					throw new Java.Lang.IllegalArgumentException("Service not registered: " + conn);
		}
		#endregion

		#region Broadcasts and widgets
		/// <summary>Delivers a broadcast: to the named receiver class, else to every receiver whose [IntentFilter] lists the action.</summary>
		public static void SendBroadcast(Intent intent)
		{
			PostToMain(() =>
			{
				var ctx = (Context)EnsureApplication();
				var types = new List<Type>();
				var explicitType = intent.ComponentType;
				if (explicitType != null)
					types.Add(explicitType);
				else if (intent.Action != null)
					types.AddRange(AppTypes().Where(t =>
					{
						// A type of a loaded library whose own dependency is not beside it cannot be tested: it is no receiver.
						try
						{
							return typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract
								&& t.GetCustomAttributes(typeof(IntentFilterAttribute), false).Cast<IntentFilterAttribute>()
									.Any(f => f.Actions != null && f.Actions.Contains(intent.Action));
						}
						catch (TypeLoadException) { return false; }
					}));
				if (types.Count == 0)
					Log("D/ActivityManager: broadcast " + intent.Describe() + " has no receiver");
				foreach (var t in types)
				{
					try
					{
						var r = (BroadcastReceiver)Instantiate(t);
						r.OnReceive(ctx, intent);
					}
					catch (System.Exception e)
					{
						ReportUncaught(e);
					}
				}
			});
		}

		static int _nextWidgetId = 1;
		internal static readonly Dictionary<int, string> WidgetProviders = new Dictionary<int, string>();
		internal static readonly Dictionary<int, Android.Widget.RemoteViews> WidgetViewsById = new Dictionary<int, Android.Widget.RemoteViews>();

		/// <summary>Widgets on the home screen and the views last sent to each.</summary>
		public static IDictionary<int, Android.Widget.RemoteViews> AppWidgets { get { lock (WidgetProviders) return new Dictionary<int, Android.Widget.RemoteViews>(WidgetViewsById); } }

		/// <summary>Places a widget of the provider on the home screen (ENABLED for the first, then UPDATE); returns its id.</summary>
		public static int AddAppWidget(Type providerType)
		{
			int id;
			bool first;
			lock (WidgetProviders)
			{
				first = !WidgetProviders.ContainsValue(providerType.FullName);
				id = _nextWidgetId++;
				WidgetProviders[id] = providerType.FullName;
			}
			var ctx = EnsureApplication();
			if (first)
				SendBroadcast(new Intent(ctx, providerType).SetAction(AppWidgetManager.ActionAppwidgetEnabled));
			var update = new Intent(ctx, providerType).SetAction(AppWidgetManager.ActionAppwidgetUpdate);
			update.PutExtra(AppWidgetManager.ExtraAppwidgetIds, new[] { id });
			SendBroadcast(update);
			return id;
		}

		/// <summary>Removes a widget (DELETED, then DISABLED after the last one).</summary>
		public static void RemoveAppWidget(int id)
		{
			string provider;
			bool last;
			lock (WidgetProviders)
			{
				if (!WidgetProviders.TryGetValue(id, out provider))
					return;
				WidgetProviders.Remove(id);
				WidgetViewsById.Remove(id);
				last = !WidgetProviders.ContainsValue(provider);
			}
			var type = FindType(provider);
			var ctx = EnsureApplication();
			var deleted = new Intent(ctx, type).SetAction(AppWidgetManager.ActionAppwidgetDeleted);
			deleted.PutExtra(AppWidgetManager.ExtraAppwidgetIds, new[] { id });
			SendBroadcast(deleted);
			if (last)
				SendBroadcast(new Intent(ctx, type).SetAction(AppWidgetManager.ActionAppwidgetDisabled));
		}
		#endregion

		#region Input (the Host's hand on the screen)
		internal static View FocusedView;

		/// <summary>The view that has the input focus (RequestFocus), or null.</summary>
		public static View Focus { get { return FocusedView; } }

		/// <summary>A touch on the top activity's window (ignored while a dialog is open, as the dialog is modal).</summary>
		public static void DispatchTouchEvent(MotionEvent e)
		{
			PostToMain(() =>
			{
				var top = TopActivity;
				if (top == null || Dialogs.Count > 0)
					return;
				top.Window.DecorView.DispatchTouchEvent(e);
			});
		}

		/// <summary>A key: to the focused view first; unhandled keys go to the activity (Back finishes it).</summary>
		public static void DispatchKeyEvent(KeyEvent e)
		{
			PostToMain(() =>
			{
				var top = TopActivity;
				if (Dialogs.Count > 0)
				{
					if (e.KeyCode == Keycode.Back && e.Action == KeyEventActions.Up)
						PressBack();
					return;
				}
				var focus = FocusedView;
				if (focus != null && focus.DispatchKeyEvent(e))
					return;
				if (top != null && e.Action == KeyEventActions.Down)
					top.OnKeyDown(e.KeyCode, e);
				else if (top != null && e.Action == KeyEventActions.Up)
					top.OnKeyUp(e.KeyCode, e);
			});
		}

		/// <summary>Typed text: key by key through the soft keyboard's input connection when it is shown, else to the focused view.</summary>
		public static void TypeText(string text)
		{
			var imm = (Android.Views.InputMethods.InputMethodManager)EnsureApplication().GetSystemService(Context.InputMethodService);
			var conn = imm.CurrentConnection;
			if (conn != null)
				foreach (char c in text)   // a key at a time, as the soft keyboard commits them
					conn.CommitText(c.ToString(), 1);
			else
				DispatchKeyEvent(new KeyEvent(SystemClock.UptimeMillis(), text, 0, KeyEventFlags.None));
		}

		/// <summary>What the Android side shows: the top activity's views, dialogs, notifications, running services and widgets.</summary>
		public static IList<string> DescribeScreen()
		{
			var lines = new List<string>();
			var top = TopActivity;
			lines.Add("activity: " + (top == null ? "(none)" : top.GetType().FullName + (IsPortrait ? " portrait " : " landscape ") + ScreenWidth + "x" + ScreenHeight + (top.IsResumed ? "" : " (in the background)")));
			if (top != null && top.Window.ContentView != null)
				Describe(top.Window.ContentView, "  ", lines);
			foreach (var d in Dialogs)
				lines.Add("dialog: " + d.Describe());
			foreach (var n in Notifications)
				lines.Add("notification " + n.Key.TrimStart(':') + ": " + n.Value.Describe());
			foreach (var s in Services)
				lines.Add("service: " + s.GetType().FullName);
			foreach (var w in AppWidgets)
				lines.Add("widget " + w.Key + ": " + (w.Value == null ? "(empty)" : w.Value.Describe()));
			return lines;
		}

		static void Describe(View v, string indent, List<string> lines)
		{
			lines.Add(indent + v.Describe());
			var g = v as ViewGroup;
			if (g != null)
				for (int i = 0; i < g.ChildCount; i++)
					Describe(g.GetChildAt(i), indent + "  ", lines);
		}
		#endregion
	}
}
