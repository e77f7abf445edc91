// Stand-in of the Java exception classes of Mono.Android that Parcel.ReadException rethrows.
namespace Java.Lang
{
	public class Throwable : System.Exception, Android.Runtime.IJavaObject
	{
		Object _peer;
		public Throwable() { }
		public Throwable(string message) : base(message) { }
		public Throwable(string message, System.Exception inner) : base(message, inner) { }
		/// <summary>
		/// Unlike Mono.Android, where this is the Java throwable's JNI reference, the handle comes
		/// from a lazily made Object peer, so GetObject on it gives that peer, not this exception.
		/// </summary>
		public System.IntPtr Handle { get { return (_peer ?? (_peer = new Object())).Handle; } }
	}

	public class Exception : Throwable
	{
		public Exception() { }
		public Exception(string message) : base(message) { }
	}

	public class RuntimeException : Exception
	{
		public RuntimeException() { }
		public RuntimeException(string message) : base(message) { }
	}

	public class SecurityException : RuntimeException
	{
		public SecurityException(string message) : base(message) { }
	}

	public class IllegalArgumentException : RuntimeException
	{
		public IllegalArgumentException(string message) : base(message) { }
	}

	public class IllegalStateException : RuntimeException
	{
		public IllegalStateException(string message) : base(message) { }
	}

	public class NullPointerException : RuntimeException
	{
		public NullPointerException(string message) : base(message) { }
	}

	public class UnsupportedOperationException : RuntimeException
	{
		public UnsupportedOperationException(string message) : base(message) { }
	}
}

namespace Android.Util
{
	public class AndroidRuntimeException : Java.Lang.RuntimeException
	{
		public AndroidRuntimeException(string message) : base(message) { }
	}
}

namespace Android.OS
{
	public class BadParcelableException : Android.Util.AndroidRuntimeException
	{
		public BadParcelableException(string message) : base(message) { }
	}

	public class ParcelFormatException : Java.Lang.RuntimeException
	{
		public ParcelFormatException() { }
		public ParcelFormatException(string message) : base(message) { }
	}

	public class RemoteException : Java.Lang.Exception
	{
		public RemoteException() { }
		public RemoteException(string message) : base(message) { }
	}

	public class DeadObjectException : RemoteException
	{
		public DeadObjectException() { }
		public DeadObjectException(string message) : base(message) { }
	}
}
