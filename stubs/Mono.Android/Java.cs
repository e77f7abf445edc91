// Stand-in of Java.IO.File, Java.IO exceptions, Java.Util (Locale, BitSet) and Java.Nio.ByteBuffer
// of Mono.Android, as far as the app uses them.
using System;
using System.Collections;
using System.Globalization;

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		readonly string _path;

		public File(string pathname) { _path = pathname ?? throw new Java.Lang.NullPointerException("pathname"); }
		public File(File parent, string child) { _path = parent == null ? child : System.IO.Path.Combine(parent._path, child); }
		public File(string parent, string child) { _path = parent == null ? child : System.IO.Path.Combine(parent, child); }

		public string Path { get { return _path; } }
		public string AbsolutePath { get { return System.IO.Path.GetFullPath(_path); } }
		public string Name { get { return System.IO.Path.GetFileName(_path); } }
		public string Parent { get { return System.IO.Path.GetDirectoryName(_path); } }
		public bool IsDirectory { get { return System.IO.Directory.Exists(_path); } }
		public bool IsFile { get { return System.IO.File.Exists(_path); } }

		public bool Exists() { return IsFile || IsDirectory; }
		public long Length() { return IsFile ? new System.IO.FileInfo(_path).Length : 0; }

		public bool Delete()
		{
			// A file that cannot be removed makes System.IO.File.Delete throw here, whereas Java's
			// delete returns false.
			if (IsFile) { System.IO.File.Delete(_path); return true; }
			if (IsDirectory) { try { System.IO.Directory.Delete(_path); return true; } catch (System.IO.IOException) { return false; } }
			return false;
		}

		public string[] List()
		{
			return IsDirectory ? Array.ConvertAll(System.IO.Directory.GetFileSystemEntries(_path), System.IO.Path.GetFileName) : null;
		}

		public override string ToString() { return _path; }
	}

	public class IOException : Java.Lang.Exception
	{
		public IOException() { }
		public IOException(string message) : base(message) { }
	}

	public class FileNotFoundException : IOException
	{
		public FileNotFoundException() { }
		public FileNotFoundException(string message) : base(message) { }
	}
}

namespace Java.Util
{
	public sealed class Locale : Java.Lang.Object
	{
		readonly CultureInfo _culture;

		Locale(CultureInfo culture) { _culture = culture; }

		public Locale(string language) : this(language, "") { }

		/// <summary>
		/// A name that .NET rejects falls back to the invariant culture, so Language then gives
		/// "en" and Country gives "". Java keeps any language string as given.
		/// </summary>
		public Locale(string language, string country)
		{
			try { _culture = new CultureInfo(string.IsNullOrEmpty(country) ? language : language + "-" + country); }
			catch (CultureNotFoundException) { _culture = CultureInfo.InvariantCulture; }
		}

		/// <summary>The current culture of the process (as the device's language setting).</summary>
		public static Locale Default { get { return new Locale(CultureInfo.CurrentCulture); } }

		/// <summary>Two-letter language code, e.g. "en".</summary>
		public string Language { get { var l = _culture.TwoLetterISOLanguageName; return l == "iv" ? "en" : l; } }

		public string Country
		{
			get
			{
				try { return _culture.IsNeutralCulture || _culture.Name.Length == 0 ? "" : new RegionInfo(_culture.Name).TwoLetterISORegionName; }
				catch (ArgumentException) { return ""; }
			}
		}

		public override string ToString() { return Country.Length > 0 ? Language + "_" + Country : Language; }

		public override bool Equals(object obj) { var o = obj as Locale; return o != null && o.ToString() == ToString(); }

		public override int GetHashCode() { return ToString().GetHashCode(); }
	}

	public class BitSet : Java.Lang.Object
	{
		readonly BitArray _bits = new BitArray(64);

		void Grow(int index) { if (index >= _bits.Length) _bits.Length = Math.Max(index + 1, _bits.Length * 2); }

		public void Set(int index) { Grow(index); _bits[index] = true; }
		public void Set(int index, bool value) { Grow(index); _bits[index] = value; }
		public void Clear(int index) { if (index < _bits.Length) _bits[index] = false; }
		public void Clear() { _bits.SetAll(false); }
		public bool Get(int index) { return index < _bits.Length && _bits[index]; }
	}
}

namespace Java.Nio
{
	public class ByteBuffer : Java.Lang.Object
	{
		readonly byte[] _array;

		ByteBuffer(byte[] array) { _array = array; }

		public static ByteBuffer Allocate(int capacity) { return new ByteBuffer(new byte[capacity]); }

		public int Capacity() { return _array.Length; }
		public byte[] ToArray() { return _array; }
	}
}

namespace Android.Opengl
{
	/// <summary>GL helpers of the platform: none is called; GLView names the namespace (using Android.Opengl).</summary>
	public sealed class GLUtils : Java.Lang.Object
	{
	}
}
