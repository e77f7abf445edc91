// Stand-in of Android.Runtime (Mono.Android): handle ownership, GeneratedEnum, the resource id
// hook, JavaCast and the few raw JNI calls the app makes (SystemProperties.get, hasVibrator).
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.Runtime
{
	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2,
		DoNotRegister = 16,
	}

	public interface IJavaObject
	{
		IntPtr Handle { get; }
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name) { Name = name; }
		public string Name { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class ResourceDesignerAttribute : Attribute
	{
		public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
		public string FullName { get; private set; }
	}

	/// <summary>Library resource ids are already final here, so there is nothing to update.</summary>
	public static class ResourceIdManager
	{
		public static void UpdateIdValues()
		{
		}
	}

	public static class Extensions
	{
		/// <summary>The peer registered under the object's handle, when it is a T.</summary>
		public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
		{
			if (instance == null)
				return null;
			var direct = instance as TResult;
			if (direct != null)
				return direct;
			var registered = Java.Lang.Object.GetObject(instance.Handle) as TResult;
			if (registered != null)
				return registered;
			throw new InvalidCastException(string.Format("Unable to convert instance of type '{0}' to type '{1}'.", instance.GetType().FullName, typeof(TResult).FullName));
		}
	}

	public struct JValue
	{
		public JValue(IJavaObject value) { Object = value; Value = 0; }
		public JValue(int value) { Object = null; Value = value; }
		public JValue(long value) { Object = null; Value = value; }
		public JValue(bool value) { Object = null; Value = value ? 1 : 0; }

		internal IJavaObject Object;
		internal long Value;
	}

	/// <summary>
	/// Raw JNI in process. Classes and methods are known by name; the only calls answered are
	/// android.os.SystemProperties.get (properties from StandInHost.SystemProperties) and
	/// Vibrator.hasVibrator. Anything else throws, as a missing method does on the device.
	/// </summary>
	public static class JNIEnv
	{
		static long _nextId = 0x100000;
		static readonly Dictionary<IntPtr, string> _names = new Dictionary<IntPtr, string>();

		static IntPtr Name(string name)
		{
			lock (_names)
			{
				foreach (var kv in _names)
					if (kv.Value == name)
						return kv.Key;
				var id = new IntPtr(Interlocked.Increment(ref _nextId));
				_names[id] = name;
				return id;
			}
		}

		static string NameOf(IntPtr id)
		{
			lock (_names)
			{
				string n;
				return _names.TryGetValue(id, out n) ? n : null;
			}
		}

		public static IntPtr FindClass(string classname)
		{
			// Any class name gives a class here, even an unknown one, whereas Mono.Android throws
			// for a class the device lacks.
			return Java.Lang.Class.ForName(classname).Handle;
		}

		public static IntPtr GetMethodID(IntPtr kls, string name, string signature)
		{
			var cls = Java.Lang.Object.GetObject(kls) as Java.Lang.Class;
			// This gives an id for any method name, even an unknown one, while Mono.Android throws
			// for a method that does not exist.
			return Name((cls != null ? cls.Name : "?") + "." + name + signature);
		}

		public static IntPtr GetStaticMethodID(IntPtr jclass, string name, string signature)
		{
			return GetMethodID(jclass, name, signature);
		}

		public static IntPtr CallStaticObjectMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms)
		{
			var method = NameOf(jmethod);
			if (method == "android.os.SystemProperties.get(Ljava/lang/String;)Ljava/lang/String;")
			{
				var key = parms != null && parms.Length > 0 && parms[0].Object != null ? parms[0].Object.ToString() : null;
				string value;
				if (key != null && StandInHost.SystemProperties.TryGetValue(key, out value))
					return new Java.Lang.String(value).Handle;
				return new Java.Lang.String(string.Empty).Handle;
			}
			throw new MissingMethodException(method ?? "unknown method id");
		}

		public static bool CallBooleanMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms)
		{
			var method = NameOf(jmethod);
			var target = Java.Lang.Object.GetObject(jobject);
			if (method != null && method.EndsWith(".hasVibrator()Z") && target is Android.OS.Vibrator)
				return ((Android.OS.Vibrator)target).HasVibrator;
			throw new MissingMethodException(method ?? "unknown method id");
		}
	}
}
