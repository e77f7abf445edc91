// Stand-in of Android.App: Application, Activity (its lifecycle driven by StandInHost), Service,
// dialogs (printed, kept in StandInHost.Dialogs so a tap on a button can be sent), notifications
// (printed), PendingIntent, AlarmManager (timers on the main looper) and the manifest attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	#region Manifest attributes
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class ActivityAttribute : Attribute
	{
		public ConfigChanges ConfigurationChanges { get; set; }
		public bool Enabled { get; set; }
		public bool ExcludeFromRecents { get; set; }
		public bool HardwareAccelerated { get; set; }
		public string Icon { get; set; }
		public string Label { get; set; }
		public LaunchMode LaunchMode { get; set; }
		public string Name { get; set; }
		public bool NoHistory { get; set; }
		public string Process { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
		public string Theme { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class ApplicationAttribute : Attribute
	{
		public string Icon { get; set; }
		public string Label { get; set; }
		public string Name { get; set; }
		public string Theme { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class ServiceAttribute : Attribute
	{
		public bool Enabled { get; set; }
		public string Icon { get; set; }
		public string Label { get; set; }
		public string Name { get; set; }
		public string Process { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions) { Actions = actions; }

		public string[] Actions { get; private set; }
		public string[] Categories { get; set; }
		public string DataScheme { get; set; }
		public string DataSchemeSpecificPart { get; set; }
		public string Icon { get; set; }
		public string Label { get; set; }
		public int Priority { get; set; }
	}

	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed class MetaDataAttribute : Attribute
	{
		public MetaDataAttribute(string name) { Name = name; }

		public string Name { get; private set; }
		public string Resource { get; set; }
		public string Value { get; set; }
	}
	#endregion

	public class Application : ContextWrapper
	{
		public Application() : base((Context)null) { }

		protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public override Context ApplicationContext { get { return this; } }

		public virtual void OnCreate() { }
		public virtual void OnLowMemory() { }
		public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
	}

	public class Activity : ContextWrapper
	{
		Window _window;
		Intent _intent;
		bool _finishing;
		bool _destroyed;
		bool _resumed;
		bool _started;
		bool _created;
		ScreenOrientation _orientation = ScreenOrientation.Unspecified;

		public Activity() : base((Context)null) { }

		protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		#region StandInHost side
		internal void Attach(Intent intent)
		{
			_intent = intent;
			_window = new Window(this);
		}

		internal void PerformCreate(Bundle state) { _created = true; OnCreate(state); }
		internal void PerformStart() { if (_started || _destroyed) return; _started = true; OnStart(); }
		internal void PerformRestartIfStopped() { if (_started || _destroyed) return; OnRestart(); PerformStart(); }
		internal void PerformResume()
		{
			if (_resumed || _destroyed) return;
			_resumed = true;
			OnResume();
			_window.DispatchLayout();
			OnWindowFocusChanged(true);
		}
		internal void PerformPause()
		{
			if (!_resumed) return;
			_resumed = false;
			OnWindowFocusChanged(false);
			OnPause();
		}
		internal void PerformStop() { if (!_started) return; _started = false; OnStop(); }
		internal void PerformDestroy()
		{
			if (_destroyed) return;
			_destroyed = true;
			OnDestroy();
		}
		internal void PerformNewIntent(Intent intent) { OnNewIntent(intent); }
		internal void RelayoutWindow() { if (_window != null) _window.DispatchLayout(); }
		internal bool IsDestroyed { get { return _destroyed; } }
		#endregion

		public Intent Intent { get { return _intent; } set { _intent = value; } }

		public Window Window { get { return _window ?? (_window = new Window(this)); } }

		public IWindowManager WindowManager { get { return (IWindowManager)GetSystemService(WindowService); } }

		public bool HasWindowFocus { get { return _resumed && StandInHost.Dialogs.Count == 0; } }

		public bool IsFinishing { get { return _finishing; } }

		public bool IsResumed { get { return _resumed; } }

		public string Title { get; set; }

		public ScreenOrientation RequestedOrientation
		{
			get { return _orientation; }
			set { _orientation = value; StandInHost.ApplyOrientation(value); }
		}

		public Application Application { get { return StandInHost.EnsureApplication(); } }

		public bool RequestWindowFeature([GeneratedEnum] WindowFeatures featureId)
		{
			return Window.RequestFeature(featureId);
		}

		public virtual void SetContentView(int layoutResID)
		{
			Window.SetContentView(LayoutInflater.Inflate(this, layoutResID));
		}

		public virtual void SetContentView(View view)
		{
			Window.SetContentView(view);
		}

		public View FindViewById(int id)
		{
			return Window.FindViewById(id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return (T)Window.FindViewById(id);
		}

		/// <summary>Runs now on the main thread, else queued to it.</summary>
		public void RunOnUiThread(Action action)
		{
			StandInHost.RunOnMain(action);
		}

		public void RunOnUiThread(Java.Lang.IRunnable action)
		{
			StandInHost.RunOnMain(action.Run);
		}

		public virtual void Finish()
		{
			if (_finishing)
				return;
			_finishing = true;
			StandInHost.FinishActivity(this);
		}

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnRestart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnNewIntent(Intent intent) { }
		public virtual void OnWindowFocusChanged(bool hasFocus) { }
		public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
		public virtual void OnLowMemory() { }
		public virtual void OnBackPressed() { Finish(); }

		/// <summary>
		/// In this stub Back calls OnBackPressed when the key goes down. On Android, apps targeting
		/// API 5 or later only start tracking the key in OnKeyDown. OnBackPressed then runs from
		/// OnKeyUp when the key is released, and this stub's OnKeyUp always returns false.
		/// </summary>
		public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
			if (keyCode == Keycode.Back)
			{
				OnBackPressed();
				return true;
			}
			return false;
		}

		public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e) { return false; }
	}

	public class Service : ContextWrapper
	{
		public Service() : base((Context)null) { }

		protected Service(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Application Application { get { return StandInHost.EnsureApplication(); } }

		public virtual void OnCreate() { }

		[Obsolete("deprecated")]
		public virtual void OnStart(Intent intent, int startId) { }

		/// <summary>As on the device: calls OnStart and asks to be restarted.</summary>
		public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
		{
#pragma warning disable 618
			OnStart(intent, startId);
#pragma warning restore 618
			return StartCommandResult.Sticky;
		}

		public virtual void OnDestroy() { }

		public virtual void OnLowMemory() { }

		public virtual IBinder OnBind(Intent intent) { return null; }
	}

	[Flags]
	public enum StartCommandFlags
	{
		Redelivery = 1,
		Retry = 2,
	}

	public enum StartCommandResult
	{
		StickyCompatibility = 0,
		Sticky = 1,
		NotSticky = 2,
		RedeliverIntent = 3,
	}

	#region Dialogs
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		readonly Context _context;
		bool _showing;

		public Dialog(Context context) { _context = context; Cancelable = true; }

		public Context Context { get { return _context; } }

		internal bool Cancelable;
		public bool IsCancelable { get { return Cancelable; } }

		public string TitleText { get; protected set; }

		public void SetCancelable(bool flag) { Cancelable = flag; }

		public virtual void SetTitle(string title) { TitleText = title; }

		public event EventHandler DismissEvent;
		public event EventHandler CancelEvent;

		/// <summary>Prints the dialog and keeps it in StandInHost.Dialogs until dismissed.</summary>
		public virtual void Show()
		{
			if (_showing)
				return;
			_showing = true;
			StandInHost.DialogShown(this);
			StandInHost.Print("[dialog] " + Describe());
		}

		public virtual void Dismiss()
		{
			if (!_showing)
				return;
			_showing = false;
			StandInHost.DialogGone(this);
			StandInHost.Print("[dialog] closed: " + TitleText);
			var h = DismissEvent;
			if (h != null) h(this, EventArgs.Empty);
		}

		public virtual void Cancel()
		{
			var h = CancelEvent;
			if (h != null) h(this, EventArgs.Empty);
			Dismiss();
		}

		/// <summary>
		/// Hide dismisses in this stub, so the dismiss handlers run and the dialog leaves
		/// StandInHost.Dialogs. Android's Hide only makes the window invisible, and the dialog
		/// stays showing.
		/// </summary>
		public void Hide() { Dismiss(); }

		/// <summary>One line for the screen: title, message and buttons.</summary>
		public virtual string Describe() { return TitleText; }
	}

	public class AlertDialog : Dialog
	{
		internal string MessageText;
		readonly SortedDictionary<int, Button> _buttons = new SortedDictionary<int, Button>();

		protected AlertDialog(Context context) : base(context) { }

		public string Message { get { return MessageText; } }

		public void SetMessage(string message) { MessageText = message; }

		/// <summary>The button for DialogButtonType (-1 positive, -2 negative, -3 neutral), or null. PerformClick presses it.</summary>
		public Button GetButton(int whichButton)
		{
			Button b;
			return _buttons.TryGetValue(whichButton, out b) ? b : null;
		}

		/// <summary>Buttons by which-value: -1 positive, -2 negative, -3 neutral.</summary>
		public IDictionary<int, Button> Buttons { get { return _buttons; } }

		internal void SetButton(int which, string text, Action<IDialogInterface, int> handler)
		{
			var b = new Button(Context);
			b.Text = text;
			b.Click += (s, e) =>
			{
				Dismiss();
				if (handler != null)
					handler(this, which);
			};
			_buttons[which] = b;
		}

		public override string Describe()
		{
			var sb = new StringBuilder();
			sb.Append('"').Append(TitleText).Append("\": ").Append(MessageText);
			foreach (var kv in _buttons.Reverse())
				sb.Append(" [").Append(kv.Value.Text).Append(']');
			return sb.ToString();
		}

		public class Builder : Java.Lang.Object
		{
			readonly Context _context;
			string _title;
			string _message;
			bool _cancelable = true;
			readonly List<Tuple<int, string, Action<IDialogInterface, int>>> _buttons = new List<Tuple<int, string, Action<IDialogInterface, int>>>();

			public Builder(Context context) { _context = context; }

			public Context Context { get { return _context; } }

			public Builder SetTitle(string title) { _title = title; return this; }
			public Builder SetTitle(int titleId) { _title = _context.GetString(titleId); return this; }
			public Builder SetMessage(string message) { _message = message; return this; }
			public Builder SetMessage(int messageId) { _message = _context.GetString(messageId); return this; }
			public Builder SetCancelable(bool cancelable) { _cancelable = cancelable; return this; }

			Builder Add(int which, string text, Action<IDialogInterface, int> a)
			{
				_buttons.RemoveAll(b => b.Item1 == which);
				_buttons.Add(Tuple.Create(which, text, a));
				return this;
			}

			public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener)
			{
				return Add((int)DialogButtonType.Positive, text, listener == null ? null : (Action<IDialogInterface, int>)listener.OnClick);
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				return Add((int)DialogButtonType.Positive, text, handler == null ? null : (Action<IDialogInterface, int>)((d, w) => handler(d, new DialogClickEventArgs(w))));
			}

			public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener)
			{
				return Add((int)DialogButtonType.Negative, text, listener == null ? null : (Action<IDialogInterface, int>)listener.OnClick);
			}

			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				return Add((int)DialogButtonType.Negative, text, handler == null ? null : (Action<IDialogInterface, int>)((d, w) => handler(d, new DialogClickEventArgs(w))));
			}

			public AlertDialog Create()
			{
				var d = new AlertDialog(_context);
				d.SetTitle(_title);
				d.MessageText = _message;
				d.SetCancelable(_cancelable);
				foreach (var b in _buttons)
					d.SetButton(b.Item1, b.Item2, b.Item3);
				return d;
			}

			public AlertDialog Show()
			{
				var d = Create();
				d.Show();
				return d;
			}
		}
	}
	#endregion

	#region Notifications
	[Flags]
	public enum NotificationFlags
	{
		ShowLights = 1,
		OngoingEvent = 2,
		Insistent = 4,
		OnlyAlertOnce = 8,
		AutoCancel = 16,
		NoClear = 32,
		ForegroundService = 64,
	}

	public class Notification : Java.Lang.Object
	{
		public Notification() { When = Java.Lang.JavaSystem.CurrentTimeMillis(); }

		[Obsolete("deprecated")]
		public Notification(int icon, string tickerText, long when)
		{
			Icon = icon;
			TickerText = tickerText;
			When = when;
		}

		public int Icon { get; set; }
		public string TickerText { get; set; }
		public long When { get; set; }
		public NotificationFlags Flags { get; set; }
		public RemoteViews ContentView { get; set; }
		public PendingIntent ContentIntent { get; set; }
		public string ContentTitle { get; private set; }
		public string ContentText { get; private set; }

		[Obsolete("deprecated")]
		public void SetLatestEventInfo(Context context, string contentTitle, string contentText, PendingIntent contentIntent)
		{
			ContentTitle = contentTitle;
			ContentText = contentText;
			ContentIntent = contentIntent;
		}

		public string Describe()
		{
			if (ContentView != null)
				return ContentView.Describe();
			return (ContentTitle ?? TickerText) + (ContentText != null ? ": " + ContentText : "");
		}
	}

	public class NotificationManager : Java.Lang.Object
	{
		public void Notify(int id, Notification notification) { StandInHost.Notify(null, id, notification); }
		public void Notify(string tag, int id, Notification notification) { StandInHost.Notify(tag, id, notification); }
		public void Cancel(int id) { StandInHost.CancelNotification(null, id); }
		public void Cancel(string tag, int id) { StandInHost.CancelNotification(tag, id); }
	}
	#endregion

	#region PendingIntent and alarms
	[Flags]
	public enum PendingIntentFlags
	{
		OneShot = 1073741824,
		NoCreate = 536870912,
		CancelCurrent = 268435456,
		UpdateCurrent = 134217728,
		Immutable = 67108864,
	}

	public sealed class PendingIntent : Java.Lang.Object
	{
		public enum Kind { Activity, Broadcast, Service }

		readonly Context _context;
		readonly int _requestCode;

		PendingIntent(Kind kind, Context context, int requestCode, Intent intent)
		{
			TargetKind = kind;
			_context = context;
			_requestCode = requestCode;
			Intent = intent;
		}

		public Kind TargetKind { get; private set; }

		/// <summary>The intent the pending intent will send.</summary>
		public Intent Intent { get; private set; }

		/// <summary>
		/// The flags are ignored in this stub, and a new object is always returned. On Android,
		/// NoCreate gives null when no matching pending intent exists, and UpdateCurrent or
		/// CancelCurrent act on the existing one.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags)
		{
			return new PendingIntent(Kind.Activity, context, requestCode, intent);
		}

		public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags)
		{
			return new PendingIntent(Kind.Broadcast, context, requestCode, intent);
		}

		/// <summary>Performs the operation as the app that created it.</summary>
		public void Send()
		{
			switch (TargetKind)
			{
				case Kind.Activity: _context.StartActivity(Intent); break;
				case Kind.Broadcast: _context.SendBroadcast(Intent); break;
				case Kind.Service: _context.StartService(Intent); break;
			}
		}

		/// <summary>
		/// Cancel does nothing in this stub, so the pending intent can still be sent afterwards. On
		/// Android a cancelled pending intent can no longer be sent, and Send throws
		/// PendingIntent.CanceledException.
		/// </summary>
		public void Cancel() { }

		/// <summary>Same kind, request code, action, data and component (Intent.filterEquals).</summary>
		public override bool Equals(object obj)
		{
			// Categories and the MIME type are not compared here, although Intent.filterEquals
			// compares them too.
			var o = obj as PendingIntent;
			return o != null && o.TargetKind == TargetKind && o._requestCode == _requestCode
				&& o.Intent.Action == Intent.Action && Equals(o.Intent.Component, Intent.Component)
				&& o.Intent.DataString == Intent.DataString;
		}

		public override int GetHashCode() { return (Intent.Action ?? "").GetHashCode() ^ _requestCode; }
	}

	public enum AlarmType
	{
		RtcWakeup = 0,
		Rtc = 1,
		ElapsedRealtimeWakeup = 2,
		ElapsedRealtime = 3,
	}

	/// <summary>Alarms are timers; when one fires its pending intent is sent.</summary>
	public class AlarmManager : Java.Lang.Object
	{
		readonly List<KeyValuePair<PendingIntent, Timer>> _alarms = new List<KeyValuePair<PendingIntent, Timer>>();

		static long Delay(AlarmType type, long triggerAtMillis)
		{
			long now = type == AlarmType.ElapsedRealtime || type == AlarmType.ElapsedRealtimeWakeup ? SystemClock.ElapsedRealtime() : Java.Lang.JavaSystem.CurrentTimeMillis();
			return Math.Max(0, triggerAtMillis - now);
		}

		void Schedule(PendingIntent operation, long delay, long period)
		{
			if (operation == null)
				throw new Java.Lang.NullPointerException("operation");
			Cancel(operation);
			var timer = new Timer(_ => operation.Send(), null, delay, period <= 0 ? Timeout.Infinite : period);
			lock (_alarms) _alarms.Add(new KeyValuePair<PendingIntent, Timer>(operation, timer));
		}

		/// <summary>
		/// The timer fires at the computed delay, whatever the alarm type. On Android since API 19,
		/// Set is inexact and may be delivered later so alarms can be batched. Non-wakeup types
		/// also do not fire while the device sleeps.
		/// </summary>
		public void Set([GeneratedEnum] AlarmType type, long triggerAtMillis, PendingIntent operation)
		{
			Schedule(operation, Delay(type, triggerAtMillis), 0);
		}

		public void SetRepeating([GeneratedEnum] AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
		{
			Schedule(operation, Delay(type, triggerAtMillis), intervalMillis);
		}

		public void Cancel(PendingIntent operation)
		{
			if (operation == null)
				throw new Java.Lang.NullPointerException("operation");
			lock (_alarms)
			{
				foreach (var a in _alarms.Where(a => a.Key.Equals(operation)).ToList())
				{
					a.Value.Dispose();
					_alarms.Remove(a);
				}
			}
		}
	}
	#endregion
}

namespace Android.OS
{
	public static class SystemClock
	{
		static readonly System.Diagnostics.Stopwatch _boot = System.Diagnostics.Stopwatch.StartNew();

		public static long ElapsedRealtime() { return _boot.ElapsedMilliseconds; }
		/// <summary>
		/// UptimeMillis equals ElapsedRealtime in this stub, and both count from the first use of
		/// this class. On Android, uptime stops during deep sleep while elapsed realtime keeps
		/// counting, and both count from boot.
		/// </summary>
		public static long UptimeMillis() { return _boot.ElapsedMilliseconds; }
		public static void Sleep(long ms) { Thread.Sleep((int)ms); }
	}
}
