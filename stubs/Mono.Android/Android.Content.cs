// Stand-in of Android.Content: Context (system services, resources, assets, starting and binding
// components through StandInHost), Intent, ComponentName, receivers and dialog interfaces.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
	[Flags]
	public enum ActivityFlags
	{
		GrantReadUriPermission = 1,
		GrantWriteUriPermission = 2,
		FromBackground = 4,
		DebugLogResolution = 8,
		ExcludeStoppedPackages = 16,
		IncludeStoppedPackages = 32,
		NoUserAction = 262144,
		ClearTask = 32768,
		TaskOnHome = 16384,
		PreviousIsTop = 16777216,
		ReorderToFront = 131072,
		NoAnimation = 65536,
		ResetTaskIfNeeded = 2097152,
		BroughtToFront = 4194304,
		ExcludeFromRecents = 8388608,
		ClearTop = 67108864,
		ForwardResult = 33554432,
		SingleTop = 536870912,
		MultipleTask = 134217728,
		NewTask = 268435456,
		NoHistory = 1073741824,
	}

	[Flags]
	public enum FileCreationMode
	{
		Private = 0,
		WorldReadable = 1,
		WorldWriteable = 2,
		Append = 32768,
		MultiProcess = 4,
	}

	[Flags]
	public enum Bind
	{
		None = 0,
		AutoCreate = 1,
		DebugUnbind = 2,
		NotForeground = 4,
		AboveClient = 8,
		AllowOomManagement = 16,
		WaivePriority = 32,
		Important = 64,
		AdjustWithActivity = 128,
	}

	public class Context : Java.Lang.Object
	{
		public const string AccountService = "account";
		public const string AlarmService = "alarm";
		public const string AudioService = "audio";
		public const string InputMethodService = "input_method";
		public const string NotificationService = "notification";
		public const string PowerService = "power";
		public const string VibratorService = "vibrator";
		public const string WifiService = "wifi";
		public const string WindowService = "window";

		static readonly Dictionary<string, Java.Lang.Object> _systemServices = new Dictionary<string, Java.Lang.Object>();

		protected Context() { }

		protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public virtual Context ApplicationContext { get { return StandInHost.EnsureApplication(); } }

		public virtual string PackageName { get { return StandInHost.PackageName; } }

		public virtual PackageManager PackageManager { get { return PackageManager.Instance; } }

		public virtual Resources Resources { get { return Resources.Instance; } }

		public virtual AssetManager Assets { get { return AssetManager.Instance; } }

		public virtual ContentResolver ContentResolver { get { return ContentResolver.Instance; } }

		public virtual Java.IO.File FilesDir { get { return Dir("files"); } }

		public virtual Java.IO.File CacheDir { get { return Dir("cache"); } }

		static Java.IO.File Dir(string name)
		{
			var path = Path.Combine(StandInHost.DataDirectory, name);
			Directory.CreateDirectory(path);
			return new Java.IO.File(path);
		}

		/// <summary>The app's folder on external storage ("external/files[/type]" under the data folder), created when missing.</summary>
		public virtual Java.IO.File GetExternalFilesDir(string type)
		{
			return Dir(string.IsNullOrEmpty(type) ? Path.Combine("external", "files") : Path.Combine("external", "files", type));
		}

		/// <summary>The private folder "app_name" under the data folder, created when missing.</summary>
		public virtual Java.IO.File GetDir(string name, [GeneratedEnum] FileCreationMode mode)
		{
			return Dir("app_" + name);
		}

		public string GetString(int resId) { return Resources.GetString(resId); }

		public virtual Java.Lang.Object GetSystemService(string name)
		{
			lock (_systemServices)
			{
				Java.Lang.Object service;
				if (_systemServices.TryGetValue(name ?? string.Empty, out service))
					return service;
				switch (name)
				{
					case WifiService: service = new Android.Net.Wifi.WifiManager(); break;
					case PowerService: service = new PowerManager(); break;
					case NotificationService: service = new Android.App.NotificationManager(); break;
					case AlarmService: service = new Android.App.AlarmManager(); break;
					case InputMethodService: service = new Android.Views.InputMethods.InputMethodManager(); break;
					case VibratorService: service = new Vibrator(); break;
					case WindowService: service = new Android.Views.WindowManagerImpl(); break;
					case AccountService: service = new Android.Accounts.AccountManager(); break;
					case AudioService: service = new Android.Media.AudioManager(); break;
					default: return null;
				}
				_systemServices[name] = service;
				return service;
			}
		}

		public virtual void StartActivity(Intent intent)
		{
			StandInHost.StartActivity(this, intent);
		}

		public void StartActivity(Type type)
		{
			StartActivity(new Intent(this, type));
		}

		public virtual ComponentName StartService(Intent service)
		{
			return StandInHost.StartService(this, service);
		}

		public virtual bool StopService(Intent service)
		{
			return StandInHost.StopService(service.ComponentType);
		}

		public virtual bool BindService(Intent service, IServiceConnection conn, [GeneratedEnum] Bind flags)
		{
			// The flags are not passed on, unlike Android, where binding without AutoCreate does
			// not create a service that is not already running.
			return StandInHost.BindService(this, service, conn);
		}

		public virtual void UnbindService(IServiceConnection conn)
		{
			StandInHost.UnbindService(conn);
		}

		public virtual void SendBroadcast(Intent intent)
		{
			StandInHost.SendBroadcast(intent);
		}
	}

	public class ContextWrapper : Context
	{
		/// <summary>
		/// The base context is ignored, unlike Android, where a ContextWrapper passes every call on
		/// to it; here every member falls back to the shared Context behaviour.
		/// </summary>
		public ContextWrapper(Context @base) { }

		protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class ContentResolver : Java.Lang.Object
	{
		internal static readonly ContentResolver Instance = new ContentResolver();
	}

	public sealed class ComponentName : Java.Lang.Object
	{
		public ComponentName(string pkg, string cls)
		{
			PackageName = pkg;
			ClassName = cls;
		}

		public ComponentName(Context pkg, string cls) : this(pkg != null ? pkg.PackageName : StandInHost.PackageName, cls) { }

		public ComponentName(Context pkg, Java.Lang.Class cls) : this(pkg, cls.Name) { Type = cls.Type; }

		public ComponentName(Context pkg, Type cls) : this(pkg, cls.FullName) { Type = cls; }

		public string PackageName { get; private set; }
		public string ClassName { get; private set; }
		public string ShortClassName { get { return ClassName != null && ClassName.StartsWith(PackageName + ".") ? ClassName.Substring(PackageName.Length) : ClassName; } }

		internal Type Type { get; private set; }

		/// <summary>
		/// This gives the short class name, unlike Android, where FlattenToString keeps the full
		/// class name. For example, package "a.b" and class "a.b.Main" give "a.b/.Main" here but
		/// "a.b/a.b.Main" on Android.
		/// </summary>
		public string FlattenToString() { return PackageName + "/" + ShortClassName; }

		/// <summary>
		/// This inherits the short form from FlattenToString, unlike Android, whose ToString shows
		/// the full class name.
		/// </summary>
		public override string ToString() { return "ComponentInfo{" + FlattenToString() + "}"; }

		public override bool Equals(object obj)
		{
			var o = obj as ComponentName;
			return o != null && o.PackageName == PackageName && o.ClassName == ClassName;
		}

		public override int GetHashCode() { return (PackageName + "/" + ClassName).GetHashCode(); }
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ActionPackageReplaced = "android.intent.action.PACKAGE_REPLACED";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraTitle = "android.intent.extra.TITLE";

		readonly Bundle _extras = new Bundle();
		readonly List<string> _categories = new List<string>();

		public Intent() { }

		public Intent(string action) { Action = action; }

		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

		public Intent(Context packageContext, Type type)
		{
			Component = new ComponentName(packageContext, type);
		}

		public Intent(Context packageContext, Java.Lang.Class cls)
		{
			Component = new ComponentName(packageContext, cls);
		}

		public Intent(Intent o)
		{
			Action = o.Action; Data = o.Data; Type = o.Type; Package = o.Package; Component = o.Component; Flags = o.Flags;
			foreach (var k in o._extras.KeySet()) _extras.Put(k, o._extras.Get(k));
			_categories.AddRange(o._categories);
		}

		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public string DataString { get { return Data == null ? null : Data.ToString(); } }
		public string Type { get; set; }
		public string Package { get; set; }
		public ComponentName Component { get; set; }
		public ActivityFlags Flags { get; set; }
		public ICollection<string> Categories { get { return _categories; } }

		/// <summary>The .NET class of the component the intent names, if it is in this process.</summary>
		public Type ComponentType
		{
			get
			{
				if (Component == null)
					return null;
				return Component.Type ?? StandInHost.FindType(Component.ClassName);
			}
		}

		public Intent SetAction(string action) { Action = action; return this; }
		public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
		public Intent SetType(string type) { Type = type; return this; }
		public Intent SetPackage(string packageName) { Package = packageName; return this; }
		public Intent SetFlags([GeneratedEnum] ActivityFlags flags) { Flags = flags; return this; }
		public Intent AddFlags([GeneratedEnum] ActivityFlags flags) { Flags |= flags; return this; }
		public Intent AddCategory(string category) { _categories.Add(category); return this; }

		public Intent PutExtra(string name, string value) { _extras.Put(name, value); return this; }
		public Intent PutExtra(string name, string[] value) { _extras.Put(name, value); return this; }
		public Intent PutExtra(string name, int value) { _extras.Put(name, value); return this; }
		public Intent PutExtra(string name, int[] value) { _extras.Put(name, value); return this; }
		public Intent PutExtra(string name, long value) { _extras.Put(name, value); return this; }
		public Intent PutExtra(string name, bool value) { _extras.Put(name, value); return this; }
		public Intent PutExtra(string name, Intent value) { _extras.Put(name, value); return this; }

		public int[] GetIntArrayExtra(string name) { return _extras.GetIntArray(name); }

		public static Intent CreateChooser(Intent target, string title)
		{
			var i = new Intent(ActionChooser);
			i.PutExtra(ExtraIntent, target);
			i.PutExtra(ExtraTitle, title);
			return i;
		}

		/// <summary>One line: action, data, type, component and extras (a chooser shows its target).</summary>
		public string Describe()
		{
			var sb = new StringBuilder();
			if (Action == ActionChooser && _extras.Get(ExtraIntent) is Intent)
			{
				sb.Append("chooser \"").Append(_extras.GetString(ExtraTitle)).Append("\" for ");
				sb.Append(((Intent)_extras.Get(ExtraIntent)).Describe());
				return sb.ToString();
			}
			sb.Append(Action ?? "(no action)");
			if (Data != null) sb.Append(" data=").Append(Data);
			if (Type != null) sb.Append(" type=").Append(Type);
			if (Package != null) sb.Append(" package=").Append(Package);
			if (Component != null) sb.Append(" component=").Append(Component.FlattenToString());
			foreach (var k in _extras.KeySet())
			{
				var v = _extras.Get(k);
				var s = v is string[] ? string.Join(",", (string[])v) : v is int[] ? string.Join(",", (int[])v) : Convert.ToString(v);
				sb.Append(' ').Append(k).Append("=\"").Append(s).Append('"');
			}
			return sb.ToString();
		}

		/// <summary>
		/// The text is built by Describe, so it differs from Android's form "Intent { act=...
		/// dat=... }". For example, an intent with only the action VIEW shows here as "Intent {
		/// android.intent.action.VIEW }".
		/// </summary>
		public override string ToString() { return "Intent { " + Describe() + " }"; }
	}

	public interface IServiceConnection : IJavaObject, IDisposable
	{
		void OnServiceConnected(ComponentName name, IBinder service);
		void OnServiceDisconnected(ComponentName name);
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		protected BroadcastReceiver() { }

		protected BroadcastReceiver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public abstract void OnReceive(Context context, Intent intent);
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
		public bool Enabled { get; set; }
		public string Icon { get; set; }
		public string Label { get; set; }
		public string Name { get; set; }
		public string Process { get; set; }
	}

	public interface IDialogInterface : IJavaObject, IDisposable
	{
		void Cancel();
		void Dismiss();
	}

	public interface IDialogInterfaceOnClickListener : IJavaObject, IDisposable
	{
		void OnClick(IDialogInterface dialog, int which);
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; private set; }
	}

	public enum DialogButtonType
	{
		Negative = -2,
		Neutral = -3,
		Positive = -1,
	}
}

namespace Android.OS
{
	public sealed partial class Bundle
	{
		internal void Put(string key, object value) { _values[key] = value; }
	}
}
