// Stand-in of Android.OS: binders that transact in process, Bundle, Build, Debug, the power
// manager, the vibrator, and Looper/Handler (the main thread's message queue).
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Runtime;

namespace Android.OS
{
	[Flags]
	public enum TransactionFlags
	{
		None = 0,
		Oneway = 1,
	}

	public interface IBinder : IJavaObject, IDisposable
	{
		string InterfaceDescriptor { get; }
		bool IsBinderAlive { get; }
		bool PingBinder();
		IInterface QueryLocalInterface(string descriptor);
		bool Transact(int code, Parcel data, Parcel reply, [GeneratedEnum] TransactionFlags flags);
	}

	public interface IInterface : IJavaObject, IDisposable
	{
		IBinder AsBinder();
	}

	/// <summary>
	/// A binder object. Transact runs OnTransact on the caller's thread, with data rewound to its
	/// start and, afterwards, reply rewound to its start, as the driver hands parcels over.
	/// </summary>
	public class Binder : Java.Lang.Object, IBinder
	{
		public const int InterfaceTransaction = 1598968902;	// '_NTF'

		public Binder() { }

		public Binder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public virtual string InterfaceDescriptor { get { return null; } }

		public virtual bool IsBinderAlive { get { return true; } }

		public virtual bool PingBinder() { return true; }

		public virtual IInterface QueryLocalInterface(string descriptor)
		{
			return null;
		}

		public bool Transact(int code, Parcel data, Parcel reply, [GeneratedEnum] TransactionFlags flags)
		{
			if (data != null)
				data.SetDataPosition(0);
			bool r = OnTransact(code, data, reply, (int)flags);
			if (reply != null)
				reply.SetDataPosition(0);
			return r;
		}

		/// <summary>Answers the interface query; other codes are not handled.</summary>
		protected virtual bool OnTransact(int code, Parcel data, Parcel reply, int flags)
		{
			if (code == InterfaceTransaction)
			{
				if (reply != null)
					reply.WriteString(InterfaceDescriptor);
				return true;
			}
			return false;
		}
	}

	public sealed partial class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public Bundle() { }
		public Bundle(Bundle b) { if (b != null) foreach (var kv in b._values) _values[kv.Key] = kv.Value; }

		public ICollection<string> KeySet() { return _values.Keys; }
		public bool ContainsKey(string key) { return _values.ContainsKey(key); }
		public bool IsEmpty { get { return _values.Count == 0; } }
		public int Size() { return _values.Count; }
		public void Remove(string key) { _values.Remove(key); }
		public object Get(string key) { object v; return _values.TryGetValue(key, out v) ? v : null; }

		public string GetString(string key) { return Get(key) as string; }
		public string GetString(string key, string defaultValue) { return Get(key) as string ?? defaultValue; }
		public int GetInt(string key) { return GetInt(key, 0); }
		public int GetInt(string key, int defaultValue) { var v = Get(key); return v is int ? (int)v : defaultValue; }
		public long GetLong(string key) { return GetLong(key, 0); }
		public long GetLong(string key, long defaultValue) { var v = Get(key); return v is long ? (long)v : defaultValue; }
		public bool GetBoolean(string key) { return GetBoolean(key, false); }
		public bool GetBoolean(string key, bool defaultValue) { var v = Get(key); return v is bool ? (bool)v : defaultValue; }
		public string[] GetStringArray(string key) { return Get(key) as string[]; }
		public int[] GetIntArray(string key) { return Get(key) as int[]; }
	}

	/// <summary>Device identity; the values come from StandInHost.</summary>
	public class Build : Java.Lang.Object
	{
		public static string Manufacturer { get { return StandInHost.Manufacturer; } }
		public static string Model { get { return StandInHost.Model; } }
		public static string Brand { get { return StandInHost.Manufacturer; } }
		public static string Device { get { return StandInHost.Model; } }
		public static string Product { get { return StandInHost.Model; } }
		public static string Serial { get { string s; return StandInHost.SystemProperties.TryGetValue("ro.serialno", out s) ? s : "unknown"; } }

		public class VERSION : Java.Lang.Object
		{
			public static string Release { get { return StandInHost.OSRelease; } }
			public static int SdkInt { get { return StandInHost.SdkInt; } }
		}
	}

	/// <summary>Native heap figures: the managed heap of this process stands for them.</summary>
	public sealed class Debug : Java.Lang.Object
	{
		public static long NativeHeapAllocatedSize { get { return GC.GetTotalMemory(false); } }
		public static long NativeHeapSize { get { return System.Diagnostics.Process.GetCurrentProcess().WorkingSet64; } }
		public static long NativeHeapFreeSize { get { return Math.Max(0, NativeHeapSize - NativeHeapAllocatedSize); } }
	}

	[Flags]
	public enum WakeLockFlags
	{
		Partial = 1,
		ScreenDim = 6,
		ScreenBright = 10,
		Full = 26,
		AcquireCausesWakeup = 268435456,
		OnAfterRelease = 536870912,
	}

	public sealed class PowerManager : Java.Lang.Object
	{
		public WakeLock NewWakeLock([GeneratedEnum] WakeLockFlags levelAndFlags, string tag)
		{
			// levelAndFlags is ignored here; Android checks the level and throws
			// IllegalArgumentException for an invalid one.
			return new WakeLock(tag);
		}

		/// <summary>Counts acquisitions; a wake lock changes nothing on this host.</summary>
		public sealed class WakeLock : Java.Lang.Object
		{
			readonly string _tag;
			int _count;

			internal WakeLock(string tag) { _tag = tag; }

			public void Acquire() { Interlocked.Increment(ref _count); }

			/// <summary>
			/// The timeout is ignored, so the lock stays held until Release is called; Android
			/// releases it by itself when the timeout passes.
			/// </summary>
			public void Acquire(long timeout) { Acquire(); }

			public void Release()
			{
				if (Interlocked.Decrement(ref _count) < 0)
				{
					_count = 0;
					throw new Java.Lang.RuntimeException("WakeLock under-locked " + _tag);
				}
			}
		}
	}

	/// <summary>The tablet has no vibrator.</summary>
	public class Vibrator : Java.Lang.Object
	{
		public virtual bool HasVibrator { get { return StandInHost.HasVibrator; } }

		public virtual void Cancel() { }
	}

	public class Message : Java.Lang.Object
	{
		public int What;
		internal Action Callback;
		internal Handler Target;
		internal long When;
	}

	/// <summary>
	/// A thread's message loop. The main looper is the one the host runs (PrepareMainLooper then
	/// Loop); messages run in time order, then in posting order.
	/// </summary>
	public sealed class Looper : Java.Lang.Object
	{
		[ThreadStatic] static Looper _mine;
		static Looper _main;

		readonly List<Message> _queue = new List<Message>();
		readonly Thread _thread;
		bool _quitting;

		Looper() { _thread = Thread.CurrentThread; }

		public Thread Thread { get { return _thread; } }

		public static Looper MainLooper { get { return _main; } }

		public static Looper MyLooper() { return _mine; }

		public static void Prepare()
		{
			if (_mine != null)
				throw new Java.Lang.RuntimeException("Only one Looper may be created per thread");
			_mine = new Looper();
		}

		public static void PrepareMainLooper()
		{
			Prepare();
			_main = _mine;
		}

		/// <summary>Runs the calling thread's queue until Quit.</summary>
		public static void Loop()
		{
			var me = _mine;
			if (me == null)
				throw new Java.Lang.RuntimeException("No Looper; Looper.prepare() wasn't called on this thread.");
			while (true)
			{
				var m = me.Next(Timeout.Infinite);
				if (m == null)
					return;
				me.Dispatch(m);
			}
		}

		/// <summary>
		/// Quitting the main looper is allowed here, while Android throws IllegalStateException for
		/// it. Messages still queued are kept but never run, because Next returns null from then
		/// on.
		/// </summary>
		public void Quit()
		{
			lock (_queue)
			{
				_quitting = true;
				Monitor.PulseAll(_queue);
			}
		}

		public bool IsCurrentThread { get { return Thread.CurrentThread == _thread; } }

		internal void Enqueue(Message m)
		{
			lock (_queue)
			{
				int i = _queue.Count;
				while (i > 0 && _queue[i - 1].When > m.When)
					i--;
				_queue.Insert(i, m);
				Monitor.PulseAll(_queue);
			}
		}

		internal void Remove(Handler h, Action callback, int? what)
		{
			lock (_queue)
				_queue.RemoveAll(m => m.Target == h && (callback == null || m.Callback == callback) && (what == null || (m.Callback == null && m.What == what.Value)));
		}

		Message Next(int waitMs)
		{
			lock (_queue)
			{
				while (true)
				{
					if (_quitting)
						return null;
					long now = Handler.Now;
					if (_queue.Count > 0 && _queue[0].When <= now)
					{
						var m = _queue[0];
						_queue.RemoveAt(0);
						return m;
					}
					if (waitMs == 0)
						return null;
					int wait = _queue.Count > 0 ? (int)Math.Max(1, Math.Min(int.MaxValue, _queue[0].When - now)) : Timeout.Infinite;
					Monitor.Wait(_queue, wait);
				}
			}
		}

		void Dispatch(Message m)
		{
			// An exception from a message goes to StandInHost.ReportUncaught and the loop keeps
			// running; on Android it leaves Looper.loop and ends the thread.
			try
			{
				if (m.Callback != null)
					m.Callback();
				else if (m.Target != null)
					m.Target.HandleMessage(m);
			}
			catch (System.Exception e)
			{
				StandInHost.ReportUncaught(e);
			}
		}
	}

	public class Handler : Java.Lang.Object
	{
		static readonly System.Diagnostics.Stopwatch _clock = System.Diagnostics.Stopwatch.StartNew();
		internal static long Now { get { return _clock.ElapsedMilliseconds; } }

		readonly Looper _looper;

		/// <summary>
		/// With no looper on the calling thread this falls back to the main looper, or to none when
		/// the host has not prepared one; Android throws RuntimeException here instead.
		/// </summary>
		public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper) { }

		public Handler(Looper looper) { _looper = looper; }

		public Looper Looper { get { return _looper; } }

		public virtual void HandleMessage(Message msg) { }

		public bool Post(Action action) { return PostDelayed(action, 0); }

		public bool Post(Java.Lang.IRunnable r) { return PostDelayed(r.Run, 0); }

		public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis) { return PostDelayed(r.Run, delayMillis); }

		/// <summary>Without a looper (no host loop running) the action runs at once on the caller.</summary>
		public bool PostDelayed(Action action, long delayMillis)
		{
			if (_looper == null)
			{
				action();
				return true;
			}
			_looper.Enqueue(new Message { Callback = action, Target = this, When = Now + Math.Max(0, delayMillis) });
			return true;
		}
	}
}
