// Stand-in of Android.Content.Res and Android.Content.PM: Resources read the app's Resources/
// folder (values/*.xml, layout/, drawable*/, xml/) by the ids of the app's Resource.Designer.cs;
// AssetManager opens files under Assets/; PackageManager lists the app and the packages
// registered in StandInHost.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.Content.Res
{
	public enum Orientation
	{
		Undefined = 0,
		Portrait = 1,
		Landscape = 2,
		Square = 3,
	}

	public class Configuration : Java.Lang.Object
	{
		public Orientation Orientation { get { return StandInHost.IsPortrait ? Orientation.Portrait : Orientation.Landscape; } }
		public Java.Util.Locale Locale { get { return Java.Util.Locale.Default; } }
	}

	public class Resources : Java.Lang.Object
	{
		internal static readonly Resources Instance = new Resources();

		public class NotFoundException : Java.Lang.RuntimeException
		{
			public NotFoundException() { }
			public NotFoundException(string name) : base(name) { }
		}

		readonly object _lock = new object();
		Dictionary<int, KeyValuePair<string, string>> _byId;	// id -> (type, name)
		Dictionary<string, int> _byName;						// "type/name" -> id
		Dictionary<string, object> _values;						// "type/name" -> string | string[]

		string ResourcesDirectory { get { return Path.Combine(StandInHost.AppDirectory, "Resources"); } }

		/// <summary>The app's generated Resource class (found by reflection when not set).</summary>
		public static Type ResourceClass;

		static Type FindResourceClass()
		{
			if (ResourceClass != null)
				return ResourceClass;
			var app = StandInHost.Application;
			var preferred = app != null ? app.GetType().Assembly : null;
			var candidates = StandInHost.AppTypes().Where(t => t.Name == "Resource" && !t.IsNested
				&& t.GetNestedType("String") != null && t.GetNestedType("Id") != null).ToList();
			return candidates.FirstOrDefault(t => t.Assembly == preferred) ?? candidates.FirstOrDefault();
		}

		void EnsureIds()
		{
			lock (_lock)
			{
				if (_byId != null)
					return;
				var byId = new Dictionary<int, KeyValuePair<string, string>>();
				var byName = new Dictionary<string, int>();
				var cls = FindResourceClass();
				if (cls != null)
				{
					foreach (var nested in cls.GetNestedTypes())
					{
						var type = nested.Name.ToLowerInvariant();
						if (type == "attribute") type = "attr";
						foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
						{
							if (f.FieldType != typeof(int))
								continue;
							int id = (int)f.GetValue(null);
							if (!byId.ContainsKey(id))
								byId[id] = new KeyValuePair<string, string>(type, f.Name);
							byName[type + "/" + f.Name] = id;
						}
					}
				}
				_byName = byName;
				_byId = byId;
			}
		}

		void EnsureValues()
		{
			lock (_lock)
			{
				if (_values != null)
					return;
				var values = new Dictionary<string, object>();
				// Only the unqualified values folder is read, so values-land, values-de and other
				// qualified folders are ignored. Android picks the folder that best matches the
				// device configuration.
				var dir = Path.Combine(ResourcesDirectory, "values");
				if (Directory.Exists(dir))
				{
					foreach (var file in Directory.GetFiles(dir, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
					{
						XDocument doc;
						try { doc = XDocument.Load(file); }
						catch (System.Exception e) { StandInHost.Log("E/Resources: " + file + ": " + e.Message); continue; }
						foreach (var el in doc.Root.Elements())
						{
							var name = (string)el.Attribute("name");
							if (name == null)
								continue;
							string kind = el.Name.LocalName;
							if (kind == "item")
								kind = (string)el.Attribute("type") ?? "item";
							switch (kind)
							{
								case "string-array":
								case "integer-array":
								case "array":
									values["array/" + name] = el.Elements("item").Select(i => Unescape(i.Value)).ToArray();
									break;
								case "string":
									values["string/" + name] = Unescape(InnerText(el));
									break;
								default:
									values[kind + "/" + name] = el.Value.Trim();
									break;
							}
						}
					}
				}
				_values = values;
			}
		}

		static string InnerText(XElement el)
		{
			// Markup inside a string (<b>, <i>, <u>) is kept as text only.
			return string.Concat(el.Nodes().Select(n => n is XText ? ((XText)n).Value : n is XElement ? ((XElement)n).Value : ""));
		}

		/// <summary>aapt rules: surrounding double quotes keep spaces; \n \t \' \" \\ \@ \? escapes; otherwise whitespace collapses.</summary>
		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			bool quoted = false;
			bool lastSpace = false;
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 'n' ? '\n' : n == 't' ? '\t' : n == 'u' && i + 4 < s.Length ? (char)Convert.ToInt32(s.Substring(i + 1, 4), 16) : n);
					if (n == 'u' && i + 4 < s.Length) i += 4;
					lastSpace = false;
					continue;
				}
				if (c == '"')
				{
					quoted = !quoted;
					continue;
				}
				if (!quoted && char.IsWhiteSpace(c))
				{
					if (!lastSpace)
						sb.Append(' ');
					lastSpace = true;
					continue;
				}
				sb.Append(c);
				lastSpace = false;
			}
			return quoted ? sb.ToString() : sb.ToString().Trim();
		}

		internal KeyValuePair<string, string> Lookup(int id)
		{
			EnsureIds();
			KeyValuePair<string, string> r;
			if (!_byId.TryGetValue(id, out r))
				throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
			return r;
		}

		internal int IdOf(string type, string name)
		{
			EnsureIds();
			int id;
			return _byName.TryGetValue(type + "/" + name, out id) ? id : 0;
		}

		object Value(string type, string name)
		{
			EnsureValues();
			object v;
			if (!_values.TryGetValue(type + "/" + name, out v))
				throw new NotFoundException(string.Format("{0} resource \"{1}\" not found in {2}", type, name, Path.Combine(ResourcesDirectory, "values")));
			var s = v as string;
			if (s != null && s.StartsWith("@") && s.Contains("/"))
			{
				var parts = s.Substring(1).Split('/');
				return Value(parts[0].TrimStart('+'), parts[1]);
			}
			return v;
		}

		public string GetString(int id)
		{
			var r = Lookup(id);
			return Convert.ToString(Value("string", r.Value));
		}

		/// <summary>Java format arguments (%1$s, %d, %s) are filled in order.</summary>
		public string GetString(int id, params Java.Lang.Object[] formatArgs)
		{
			return JavaFormat(GetString(id), formatArgs);
		}

		/// <summary>
		/// Each conversion is replaced by Convert.ToString of its argument, ignoring width,
		/// precision and flags. So "%.2f" with 3.14159 gives "3.14159" and "%x" with 255 gives
		/// "255", where Java gives "3.14" and "ff". A missing argument leaves the specifier as
		/// text, where Java throws.
		/// </summary>
		internal static string JavaFormat(string format, object[] args)
		{
			if (args == null || args.Length == 0)
				return format;
			int next = 0;
			return System.Text.RegularExpressions.Regex.Replace(format, @"%(?:(\d+)\$)?[-#+ 0,(]*\d*(?:\.\d+)?([sdfxXc%])", m =>
			{
				if (m.Groups[2].Value == "%") return "%";
				int index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
				return index >= 0 && index < args.Length ? Convert.ToString(args[index]) : m.Value;
			});
		}

		public string[] GetStringArray(int id)
		{
			var r = Lookup(id);
			var v = Value("array", r.Value) as string[];
			if (v == null) throw new NotFoundException("String array resource ID #0x" + id.ToString("x"));
			return v;
		}

		public int[] GetIntArray(int id)
		{
			return GetStringArray(id).Select(s => int.Parse(s.Trim())).ToArray();
		}

		public int GetInteger(int id)
		{
			var r = Lookup(id);
			return int.Parse(Convert.ToString(Value("integer", r.Value)).Trim());
		}

		public bool GetBoolean(int id)
		{
			var r = Lookup(id);
			return bool.Parse(Convert.ToString(Value("bool", r.Value)).Trim());
		}

		/// <summary>Resource id by name and type ("string", "drawable", ...; "type/name" also accepted); 0 when unknown.</summary>
		public int GetIdentifier(string name, string defType, string defPackage)
		{
			// The package before a colon and the defPackage argument are ignored in this stub, so
			// every name is looked up among the app's own resources. Android looks the name up in
			// the given package.
			if (name == null)
				return 0;
			var n = name;
			var colon = n.IndexOf(':');
			if (colon >= 0) n = n.Substring(colon + 1);
			var slash = n.IndexOf('/');
			if (slash >= 0)
			{
				defType = n.Substring(0, slash);
				n = n.Substring(slash + 1);
			}
			return IdOf(defType, n);
		}

		public string GetResourceEntryName(int resid) { return Lookup(resid).Value; }

		/// <summary>Path of a file resource (layout, drawable, xml, raw) by id, or null.</summary>
		public string GetFilePath(int id)
		{
			var r = Lookup(id);
			var root = ResourcesDirectory;
			if (!Directory.Exists(root))
				return null;
			foreach (var dir in Directory.GetDirectories(root).Where(d => Path.GetFileName(d) == r.Key || Path.GetFileName(d).StartsWith(r.Key + "-")).OrderBy(d => d.Length))
				foreach (var f in Directory.GetFiles(dir))
					if (Path.GetFileNameWithoutExtension(f) == r.Value || Path.GetFileName(f) == r.Value + ".9.png")
						return f;
			return null;
		}

		public Android.Util.DisplayMetrics DisplayMetrics
		{
			get
			{
				var m = new Android.Util.DisplayMetrics();
				m.SetToDefaults();
				return m;
			}
		}

		public Configuration Configuration { get { return new Configuration(); } }
	}

	public enum Access
	{
		Unknown = 0,
		Random = 1,
		Streaming = 2,
		Buffer = 3,
	}

	public sealed class AssetManager : Java.Lang.Object
	{
		internal static readonly AssetManager Instance = new AssetManager();

		static string Root { get { return Path.Combine(StandInHost.AppDirectory, "Assets"); } }

		static string Resolve(string fileName)
		{
			return Path.Combine(Root, fileName.Replace('\\', '/').TrimStart('/'));
		}

		public Stream Open(string fileName)
		{
			var path = Resolve(fileName);
			if (!System.IO.File.Exists(path))
				throw new Java.IO.FileNotFoundException(fileName);
			return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
		}

		public Stream Open(string fileName, [GeneratedEnum] Access accessMode) { return Open(fileName); }

		/// <summary>Names of the files and folders in an asset folder ("" = the root), sorted.</summary>
		public string[] List(string path)
		{
			var dir = Resolve(path ?? string.Empty);
			if (!Directory.Exists(dir))
				return new string[0];
			return Directory.GetFileSystemEntries(dir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
		}
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation
	{
		Unspecified = -1,
		Landscape = 0,
		Portrait = 1,
		User = 2,
		Behind = 3,
		Sensor = 4,
		Nosensor = 5,
		SensorLandscape = 6,
		SensorPortrait = 7,
		ReverseLandscape = 8,
		ReversePortrait = 9,
		FullSensor = 10,
		UserLandscape = 11,
		UserPortrait = 12,
		FullUser = 13,
		Locked = 14,
	}

	[Flags]
	public enum ConfigChanges
	{
		Mcc = 1,
		Mnc = 2,
		Locale = 4,
		Touchscreen = 8,
		Keyboard = 16,
		KeyboardHidden = 32,
		Navigation = 64,
		Orientation = 128,
		ScreenLayout = 256,
		UiMode = 512,
		ScreenSize = 1024,
		SmallestScreenSize = 2048,
		FontScale = 1073741824,
	}

	public enum LaunchMode
	{
		Multiple = 0,
		SingleTop = 1,
		SingleTask = 2,
		SingleInstance = 3,
	}

	[Flags]
	public enum PackageInfoFlags
	{
		Activities = 1,
		Receivers = 2,
		Services = 4,
		Providers = 8,
		Instrumentation = 16,
		Permissions = 4096,
		MetaData = 128,
		Signatures = 64,
	}

	public class PackageInfo : Java.Lang.Object
	{
		public PackageInfo() { }

		internal PackageInfo(string packageName, int versionCode, string versionName)
		{
			PackageName = packageName;
			VersionCode = versionCode;
			VersionName = versionName;
		}

		public string PackageName { get; set; }
		public int VersionCode { get; set; }
		public string VersionName { get; set; }
	}

	public class PackageManager : Java.Lang.Object
	{
		internal static readonly PackageManager Instance = new PackageManager();

		public class NameNotFoundException : Android.Util.AndroidException
		{
			public NameNotFoundException() { }
			public NameNotFoundException(string name) : base(name) { }
		}

		/// <summary>The app itself or a package installed through StandInHost; otherwise NameNotFoundException.</summary>
		public virtual PackageInfo GetPackageInfo(string packageName, [GeneratedEnum] PackageInfoFlags flags)
		{
			var p = StandInHost.FindPackage(packageName);
			if (p == null)
				throw new NameNotFoundException(packageName);
			return p;
		}
	}
}

namespace Android.Util
{
	public class AndroidException : Java.Lang.Exception
	{
		public AndroidException() { }
		public AndroidException(string name) : base(name) { }
	}
}
