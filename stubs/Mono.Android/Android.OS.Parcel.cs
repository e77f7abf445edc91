// Stand-in of Android.OS.Parcel: a real in-process parcel. Values are written in order into a
// byte buffer with Android's layout (little-endian, 4-byte aligned; strings and arrays carry an
// int length, -1 for null; a byte takes an int slot), so reads must follow the writes exactly as
// on the device. Binders travel as an index into a side table of the parcel.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Android.Runtime;

namespace Android.OS
{
	public interface IParcelable : IJavaObject, IDisposable
	{
		int DescribeContents();
		void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags);
	}

	public interface IParcelableCreator : IJavaObject, IDisposable
	{
		Java.Lang.Object CreateFromParcel(Parcel source);
		Java.Lang.Object[] NewArray(int size);
	}

	[Flags]
	public enum ParcelableWriteFlags
	{
		None = 0,
		ReturnValue = 1,
	}

	public sealed class Parcel : Java.Lang.Object
	{
		// Exception codes of the reply header (as android.os.Parcel).
		const int EX_SECURITY = -1;
		const int EX_BAD_PARCELABLE = -2;
		const int EX_ILLEGAL_ARGUMENT = -3;
		const int EX_NULL_POINTER = -4;
		const int EX_ILLEGAL_STATE = -5;
		const int EX_UNSUPPORTED_OPERATION = -7;
		const int EX_REMOTE = -9;	// any other exception (stand-in code)

		static readonly Stack<Parcel> _pool = new Stack<Parcel>();

		byte[] _data = new byte[64];
		int _size;
		int _pos;
		readonly List<object> _objects = new List<object>();

		Parcel() { }

		public static Parcel Obtain()
		{
			lock (_pool)
			{
				if (_pool.Count > 0)
					return _pool.Pop();
			}
			return new Parcel();
		}

		public void Recycle()
		{
			_size = 0;
			_pos = 0;
			_objects.Clear();
			lock (_pool)
			{
				if (_pool.Count < 16 && !_pool.Contains(this))
					_pool.Push(this);
			}
		}

		#region Position
		public int DataSize() { return _size; }
		public int DataAvail() { return _size - _pos; }
		public int DataPosition() { return _pos; }
		public int DataCapacity() { return _data.Length; }

		public void SetDataPosition(int pos)
		{
			if (pos < 0 || pos > _size)
				throw new Java.Lang.IllegalArgumentException("Invalid data position " + pos);
			_pos = pos;
		}

		public void SetDataSize(int size)
		{
			Ensure(size);
			_size = size;
			if (_pos > size)
				_pos = size;
		}

		public byte[] Marshall()
		{
			var copy = new byte[_size];
			Buffer.BlockCopy(_data, 0, copy, 0, _size);
			return copy;
		}

		public void Unmarshall(byte[] data, int offset, int length)
		{
			Ensure(length);
			Buffer.BlockCopy(data, offset, _data, 0, length);
			_size = length;
			_pos = length;
		}

		public void AppendFrom(Parcel parcel, int offset, int length)
		{
			WriteRaw(parcel._data, offset, length);
		}
		#endregion

		#region Raw
		void Ensure(int capacity)
		{
			if (capacity > _data.Length)
			{
				var n = new byte[Math.Max(capacity, _data.Length * 2)];
				Buffer.BlockCopy(_data, 0, n, 0, _size);
				_data = n;
			}
		}

		static int Pad(int n) { return (n + 3) & ~3; }

		void WriteRaw(byte[] src, int offset, int len)
		{
			int padded = Pad(len);
			Ensure(_pos + padded);
			Buffer.BlockCopy(src, offset, _data, _pos, len);
			for (int i = len; i < padded; i++)
				_data[_pos + i] = 0;
			_pos += padded;
			if (_pos > _size)
				_size = _pos;
		}

		byte[] ReadRaw(int len)
		{
			int padded = Pad(len);
			if (len < 0 || _pos + len > _size)
				throw new ParcelFormatException(string.Format("Read of {0} bytes at {1} past the end ({2})", len, _pos, _size));
			var r = new byte[len];
			Buffer.BlockCopy(_data, _pos, r, 0, len);
			_pos = Math.Min(_pos + padded, _size);
			return r;
		}
		#endregion

		#region Primitives
		public void WriteInt(int val) { WriteRaw(BitConverter.GetBytes(val), 0, 4); }
		public void WriteLong(long val) { WriteRaw(BitConverter.GetBytes(val), 0, 8); }
		public void WriteFloat(float val) { WriteRaw(BitConverter.GetBytes(val), 0, 4); }
		public void WriteDouble(double val) { WriteRaw(BitConverter.GetBytes(val), 0, 8); }
		/// <summary>A byte takes a whole int slot, as on the device.</summary>
		public void WriteByte(sbyte val) { WriteInt(val); }

		/// <summary>Reads past the end give 0, as on the device.</summary>
		public int ReadInt() { return _pos + 4 <= _size ? BitConverter.ToInt32(ReadRaw(4), 0) : 0; }
		public long ReadLong() { return _pos + 8 <= _size ? BitConverter.ToInt64(ReadRaw(8), 0) : 0; }
		public float ReadFloat() { return _pos + 4 <= _size ? BitConverter.ToSingle(ReadRaw(4), 0) : 0; }
		public double ReadDouble() { return _pos + 8 <= _size ? BitConverter.ToDouble(ReadRaw(8), 0) : 0; }
		public sbyte ReadByte() { return (sbyte)ReadInt(); }

		public void WriteString(string val)
		{
			if (val == null)
			{
				WriteInt(-1);
				return;
			}
			WriteInt(val.Length);
			var bytes = Encoding.Unicode.GetBytes(val + "\0");
			WriteRaw(bytes, 0, bytes.Length);
		}

		public string ReadString()
		{
			int len = ReadInt();
			if (len < 0 || (len + 1) * 2 > DataAvail())
				return null;
			var bytes = ReadRaw((len + 1) * 2);
			return Encoding.Unicode.GetString(bytes, 0, len * 2);
		}
		#endregion

		#region Arrays and lists
		public void WriteByteArray(byte[] b)
		{
			WriteByteArray(b, 0, b == null ? 0 : b.Length);
		}

		public void WriteByteArray(byte[] b, int offset, int len)
		{
			if (b == null)
			{
				WriteInt(-1);
				return;
			}
			WriteInt(len);
			WriteRaw(b, offset, len);
		}

		public byte[] CreateByteArray()
		{
			int len = ReadInt();
			return len < 0 || len > DataAvail() ? null : ReadRaw(len);
		}

		/// <summary>Reads a length and the bytes into val; the length must equal val's.</summary>
		public void ReadByteArray(byte[] val)
		{
			int len = ReadInt();
			if (val == null || len != val.Length || len > DataAvail())
				throw new Java.Lang.RuntimeException("bad array lengths");
			Buffer.BlockCopy(ReadRaw(len), 0, val, 0, len);
		}

		public void WriteIntArray(int[] val)
		{
			if (val == null) { WriteInt(-1); return; }
			WriteInt(val.Length);
			foreach (var v in val) WriteInt(v);
		}

		public int[] CreateIntArray()
		{
			int n = ReadInt();
			if (n < 0 || n > DataAvail()) return null;
			var r = new int[n];
			for (int i = 0; i < n; i++) r[i] = ReadInt();
			return r;
		}

		public void ReadIntArray(int[] val)
		{
			int n = ReadInt();
			if (val == null || n != val.Length)
				throw new Java.Lang.RuntimeException("bad array lengths");
			for (int i = 0; i < n; i++) val[i] = ReadInt();
		}

		public void WriteLongArray(long[] val)
		{
			if (val == null) { WriteInt(-1); return; }
			WriteInt(val.Length);
			foreach (var v in val) WriteLong(v);
		}

		public long[] CreateLongArray()
		{
			int n = ReadInt();
			if (n < 0 || n > DataAvail()) return null;
			var r = new long[n];
			for (int i = 0; i < n; i++) r[i] = ReadLong();
			return r;
		}

		public void WriteBooleanArray(bool[] val)
		{
			if (val == null) { WriteInt(-1); return; }
			WriteInt(val.Length);
			foreach (var v in val) WriteInt(v ? 1 : 0);
		}

		public bool[] CreateBooleanArray()
		{
			int n = ReadInt();
			if (n < 0 || n > DataAvail()) return null;
			var r = new bool[n];
			for (int i = 0; i < n; i++) r[i] = ReadInt() != 0;
			return r;
		}

		public void WriteStringArray(string[] val)
		{
			if (val == null) { WriteInt(-1); return; }
			WriteInt(val.Length);
			foreach (var v in val) WriteString(v);
		}

		public string[] CreateStringArray()
		{
			int n = ReadInt();
			if (n < 0 || n > DataAvail()) return null;
			var r = new string[n];
			for (int i = 0; i < n; i++) r[i] = ReadString();
			return r;
		}

		public void ReadStringArray(string[] val)
		{
			int n = ReadInt();
			if (val == null || n != val.Length)
				throw new Java.Lang.RuntimeException("bad array lengths");
			for (int i = 0; i < n; i++) val[i] = ReadString();
		}

		public void WriteStringList(IList<string> val)
		{
			if (val == null) { WriteInt(-1); return; }
			WriteInt(val.Count);
			foreach (var v in val) WriteString(v);
		}

		public IList<string> CreateStringArrayList()
		{
			int n = ReadInt();
			if (n < 0 || n > DataAvail()) return null;
			var r = new List<string>(n);
			for (int i = 0; i < n; i++) r.Add(ReadString());
			return r;
		}

		public void ReadStringList(IList<string> list)
		{
			int n = ReadInt();
			list.Clear();
			for (int i = 0; i < n; i++) list.Add(ReadString());
		}

		/// <summary>Count, then per item 0 for null or 1 and the item's own writes.</summary>
		public void WriteTypedList(IList val)
		{
			if (val == null) { WriteInt(-1); return; }
			WriteInt(val.Count);
			foreach (var v in val)
			{
				var p = v as IParcelable;
				if (p == null) { WriteInt(0); continue; }
				WriteInt(1);
				p.WriteToParcel(this, ParcelableWriteFlags.None);
			}
		}

		public void WriteTypedArray(IParcelable[] val, [GeneratedEnum] ParcelableWriteFlags parcelableFlags)
		{
			WriteTypedList(val);
		}

		public IList CreateTypedArrayList(IParcelableCreator c)
		{
			int n = ReadInt();
			if (n < 0) return null;
			var r = new List<Java.Lang.Object>(n);
			for (int i = 0; i < n; i++)
				r.Add(ReadInt() != 0 ? c.CreateFromParcel(this) : null);
			return r;
		}

		public void WriteTypedObject(IParcelable val, [GeneratedEnum] ParcelableWriteFlags parcelableFlags)
		{
			if (val == null) { WriteInt(0); return; }
			WriteInt(1);
			val.WriteToParcel(this, parcelableFlags);
		}

		public Java.Lang.Object ReadTypedObject(IParcelableCreator c)
		{
			return ReadInt() != 0 ? c.CreateFromParcel(this) : null;
		}
		#endregion

		#region Binders and interface tokens
		public void WriteStrongBinder(IBinder val)
		{
			if (val == null) { WriteInt(-1); return; }
			WriteInt(_objects.Count);
			_objects.Add(val);
		}

		public void WriteStrongInterface(IInterface val)
		{
			WriteStrongBinder(val == null ? null : val.AsBinder());
		}

		/// <summary>Binders stay valid only while this parcel is not recycled (as on the device).</summary>
		public IBinder ReadStrongBinder()
		{
			int i = ReadInt();
			return i >= 0 && i < _objects.Count ? (IBinder)_objects[i] : null;
		}

		/// <summary>Strict-mode policy header then the descriptor, as the device writes it.</summary>
		public void WriteInterfaceToken(string interfaceName)
		{
			WriteInt(0);
			WriteString(interfaceName);
		}

		public void EnforceInterface(string interfaceName)
		{
			ReadInt();
			var name = ReadString();
			if (name != interfaceName)
				throw new Java.Lang.SecurityException(string.Format("Binder invocation to an incorrect interface: expected {0}, got {1}", interfaceName, name));
		}
		#endregion

		#region Exception header
		public void WriteNoException()
		{
			WriteInt(0);
		}

		public void WriteException(System.Exception e)
		{
			int code = e is Java.Lang.SecurityException ? EX_SECURITY
				: e is BadParcelableException ? EX_BAD_PARCELABLE
				: e is Java.Lang.IllegalArgumentException || e is ArgumentException ? EX_ILLEGAL_ARGUMENT
				: e is Java.Lang.NullPointerException || e is NullReferenceException ? EX_NULL_POINTER
				: e is Java.Lang.IllegalStateException || e is InvalidOperationException ? EX_ILLEGAL_STATE
				: e is Java.Lang.UnsupportedOperationException || e is NotSupportedException ? EX_UNSUPPORTED_OPERATION
				: EX_REMOTE;
			WriteInt(code);
			WriteString(e.Message);
		}

		/// <summary>Reads the reply header; a nonzero code rethrows the service's exception here.</summary>
		public void ReadException()
		{
			int code = ReadInt();
			if (code == 0)
				return;
			var msg = ReadString();
			switch (code)
			{
				case EX_SECURITY: throw new Java.Lang.SecurityException(msg);
				case EX_BAD_PARCELABLE: throw new BadParcelableException(msg);
				case EX_ILLEGAL_ARGUMENT: throw new Java.Lang.IllegalArgumentException(msg);
				case EX_NULL_POINTER: throw new Java.Lang.NullPointerException(msg);
				case EX_ILLEGAL_STATE: throw new Java.Lang.IllegalStateException(msg);
				case EX_UNSUPPORTED_OPERATION: throw new Java.Lang.UnsupportedOperationException(msg);
				default: throw new Java.Lang.RuntimeException("Unknown exception code: " + code + " msg " + msg);
			}
		}
		#endregion
	}
}
