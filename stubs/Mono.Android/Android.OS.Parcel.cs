// Stand-in of Android.OS.Parcel: a real in-process parcel. Values are written in order into a
// byte buffer with Android's layout (little-endian, 4-byte aligned; strings and arrays carry an
// int length, -1 for null; a byte takes an int slot), so reads must follow the writes exactly as
// on the device. Binders travel as an index into a side table of the parcel.
using System;
using System.Collections.Generic;
using System.Text;

namespace Android.OS
{
	public sealed class Parcel : Java.Lang.Object
	{
		// Exception codes of the reply header (as android.os.Parcel).
		const int EX_SECURITY = -1;
		const int EX_BAD_PARCELABLE = -2;
		const int EX_ILLEGAL_ARGUMENT = -3;
		const int EX_NULL_POINTER = -4;
		const int EX_ILLEGAL_STATE = -5;
		const int EX_UNSUPPORTED_OPERATION = -7;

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

		public void SetDataPosition(int pos)
		{
			if (pos < 0 || pos > _size)
				throw new Java.Lang.IllegalArgumentException("Invalid data position " + pos);
			_pos = pos;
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
		/// <summary>A byte takes a whole int slot, as on the device.</summary>
		public void WriteByte(sbyte val) { WriteInt(val); }

		/// <summary>Reads past the end give 0, as on the device.</summary>
		public int ReadInt() { return _pos + 4 <= _size ? BitConverter.ToInt32(ReadRaw(4), 0) : 0; }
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

		#endregion

		#region Binders and interface tokens
		public void WriteStrongBinder(IBinder val)
		{
			if (val == null) { WriteInt(-1); return; }
			WriteInt(_objects.Count);
			_objects.Add(val);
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
