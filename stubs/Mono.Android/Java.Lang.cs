// Stand-in of the Java.Lang part of Mono.Android: the Java base object, Class, String, JavaSystem
// and IRunnable, as far as the app calls them. Peers live in process; a "handle" is a number.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
	public class Object : IJavaObject, IDisposable
	{
		static long _nextHandle = 0x1000;
		// Only objects whose handle was asked for (JNI style use) are kept here, so other objects
		// are collected as usual.
		static readonly Dictionary<IntPtr, Object> _peers = new Dictionary<IntPtr, Object>();

		IntPtr _handle;

		public Object()
		{
		}

		/// <summary>Wraps an existing handle (JNI style); GetObject finds the peer registered under it.</summary>
		public Object(IntPtr handle, JniHandleOwnership transfer)
		{
			_handle = handle;
		}

		public IntPtr Handle
		{
			get
			{
				lock (_peers)
				{
					if (_handle == IntPtr.Zero)
						_handle = new IntPtr(++_nextHandle);
					if (!_peers.ContainsKey(_handle))
						_peers[_handle] = this;
					return _handle;
				}
			}
		}

		public Class Class { get { return Class.FromType(GetType()); } }

		public virtual void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		/// <summary>The object registered under a handle, or null.</summary>
		public static Object GetObject(IntPtr handle)
		{
			lock (_peers)
			{
				Object o;
				return _peers.TryGetValue(handle, out o) ? o : null;
			}
		}

		public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
		{
			return GetObject(handle) as T;
		}
	}

	public sealed class Class : Object
	{
		static readonly Dictionary<string, Class> _byName = new Dictionary<string, Class>();

		Class(string name, Type type) { Name = name; Type = type; }

		public string Name { get; private set; }

		/// <summary>The .NET type behind the class (null for classes known only by name).</summary>
		public Type Type { get; private set; }

		public static Class FromType(Type type)
		{
			lock (_byName)
			{
				Class c;
				if (!_byName.TryGetValue(type.FullName, out c))
					_byName[type.FullName] = c = new Class(type.FullName, type);
				return c;
			}
		}

		public static Class ForName(string name)
		{
			name = name.Replace('/', '.');
			lock (_byName)
			{
				Class c;
				if (!_byName.TryGetValue(name, out c))
					_byName[name] = c = new Class(name, null);
				return c;
			}
		}

		public override string ToString() { return "class " + Name; }
	}

	public sealed class String : Object
	{
		readonly string _value;

		public String(string value) { _value = value; }

		public int Length() { return _value == null ? 0 : _value.Length; }

		public override string ToString() { return _value; }

		public static implicit operator string(String s) { return s == null ? null : s._value; }
	}

	public interface IRunnable : IJavaObject, IDisposable
	{
		void Run();
	}

	public sealed class JavaSystem : Object
	{
		static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		static readonly System.Diagnostics.Stopwatch _clock = System.Diagnostics.Stopwatch.StartNew();

		public static long CurrentTimeMillis()
		{
			return (long)(DateTime.UtcNow - Epoch).TotalMilliseconds;
		}

		public static long NanoTime()
		{
			return (long)(_clock.ElapsedTicks * (1000000000.0 / System.Diagnostics.Stopwatch.Frequency));
		}

		/// <summary>Ends the process, as System.exit does on the device.</summary>
		public static void Exit(int status)
		{
			StandInHost.Print("[system] exit " + status);
			StandInHost.RaiseExiting(status);
			System.Environment.Exit(status);
		}

		public static string GetProperty(string name)
		{
			return null;
		}
	}
}
