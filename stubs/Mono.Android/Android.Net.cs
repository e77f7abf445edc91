// Stand-in of Android.Net (Uri) and Android.Net.Wifi: Wi-Fi is on, connected to the network set in
// StandInHost (address from the ANDROID_WIFI_IP setting); scans, configured networks and switching
// networks work on that model and are printed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Android.Runtime;

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string _s;

		Uri(string s) { _s = s; }

		public static Uri Parse(string uriString)
		{
			if (uriString == null)
				throw new Java.Lang.NullPointerException("uriString");
			return new Uri(uriString);
		}

		public string Scheme { get { var i = _s.IndexOf(':'); return i > 0 ? _s.Substring(0, i) : null; } }
		public string Host { get { System.Uri u; return System.Uri.TryCreate(_s, UriKind.Absolute, out u) ? u.Host : null; } }
		public string Path { get { System.Uri u; return System.Uri.TryCreate(_s, UriKind.Absolute, out u) ? u.AbsolutePath : null; } }
		public string Query { get { System.Uri u; return System.Uri.TryCreate(_s, UriKind.Absolute, out u) && u.Query.Length > 0 ? u.Query.Substring(1) : null; } }

		public override string ToString() { return _s; }
		public override bool Equals(object obj) { var o = obj as Uri; return o != null && o._s == _s; }
		public override int GetHashCode() { return _s.GetHashCode(); }
	}
}

namespace Android.Net.Wifi
{
	public enum WifiState
	{
		Disabling = 0,
		Disabled = 1,
		Enabling = 2,
		Enabled = 3,
		Unknown = 4,
	}

	public enum GroupCipherType { Wep40 = 0, Wep104 = 1, Tkip = 2, Ccmp = 3 }
	public enum PairwiseCipherType { None = 0, Tkip = 1, Ccmp = 2 }
	public enum KeyManagementType { None = 0, WpaPsk = 1, WpaEap = 2, IEEE8021x = 3 }
	public enum ProtocolType { Wpa = 0, Rsn = 1 }

	public class ScanResult : Java.Lang.Object
	{
		public string Ssid { get; set; }
		public string Bssid { get; set; }
		public string Capabilities { get; set; }
		public int Level { get; set; }
		public int Frequency { get; set; }
	}

	public class WifiConfiguration : Java.Lang.Object
	{
		public string Ssid { get; set; }
		public string Bssid { get; set; }
		public string PreSharedKey { get; set; }
		public bool HiddenSSID { get; set; }
		public int NetworkId { get; set; } = -1;
		public int Priority { get; set; }
		public Java.Util.BitSet AllowedGroupCiphers { get; } = new Java.Util.BitSet();
		public Java.Util.BitSet AllowedKeyManagement { get; } = new Java.Util.BitSet();
		public Java.Util.BitSet AllowedPairwiseCiphers { get; } = new Java.Util.BitSet();
		public Java.Util.BitSet AllowedProtocols { get; } = new Java.Util.BitSet();
	}

	public class WifiInfo : Java.Lang.Object
	{
		/// <summary>IPv4 address as Android gives it: first octet in the low byte.</summary>
		public int IpAddress
		{
			get
			{
				IPAddress a;
				if (!StandInHost.WifiEnabled || !IPAddress.TryParse(StandInHost.WifiIpAddress, out a))
					return 0;
				var b = a.GetAddressBytes();
				return b.Length == 4 ? b[0] | b[1] << 8 | b[2] << 16 | b[3] << 24 : 0;
			}
		}

		public string MacAddress { get { return StandInHost.WifiMacAddress; } }

		/// <summary>The network name in double quotes, as Android reports a UTF-8 SSID.</summary>
		public string SSID { get { return StandInHost.WifiEnabled ? "\"" + StandInHost.WifiSsid + "\"" : "<unknown ssid>"; } }

		public string BSSID { get { return StandInHost.WifiEnabled ? StandInHost.WifiBssid : null; } }

		/// <summary>
		/// Always 0 in this stub, even with Wi-Fi off or after EnableNetwork switches to another
		/// configured network; Android reports the current network's id, or -1 when there is none.
		/// </summary>
		public int NetworkId { get { return 0; } }
	}

	public class WifiManager : Java.Lang.Object
	{
		readonly List<WifiConfiguration> _configured = new List<WifiConfiguration>();

		public WifiManager()
		{
			_configured.Add(new WifiConfiguration { Ssid = "\"" + StandInHost.WifiSsid + "\"", NetworkId = 0 });
		}

		public bool IsWifiEnabled { get { return StandInHost.WifiEnabled; } }

		public WifiState WifiState { get { return StandInHost.WifiEnabled ? WifiState.Enabled : WifiState.Disabled; } }

		public bool SetWifiEnabled(bool enabled)
		{
			if (StandInHost.WifiEnabled != enabled)
			{
				StandInHost.WifiEnabled = enabled;
				StandInHost.Print("[wifi] " + (enabled ? "on" : "off"));
			}
			return true;
		}

		public WifiInfo ConnectionInfo { get { return new WifiInfo(); } }

		public bool StartScan() { return StandInHost.WifiEnabled; }

		/// <summary>The connected network, plus the networks the host lists in WifiScanResults.</summary>
		public IList<ScanResult> ScanResults
		{
			get
			{
				var list = new List<ScanResult>();
				if (!StandInHost.WifiEnabled)
					return list;
				list.Add(new ScanResult { Ssid = StandInHost.WifiSsid, Bssid = StandInHost.WifiBssid, Level = -45, Capabilities = "[WPA2-PSK-CCMP][ESS]", Frequency = 2437 });
				list.AddRange(WifiScanResults);
				return list;
			}
		}

		/// <summary>Other networks in range (host setting).</summary>
		public static readonly List<ScanResult> WifiScanResults = new List<ScanResult>();

		public IList<WifiConfiguration> ConfiguredNetworks { get { lock (_configured) return _configured.ToList(); } }

		public int AddNetwork(WifiConfiguration config)
		{
			lock (_configured)
			{
				config.NetworkId = _configured.Count == 0 ? 0 : _configured.Max(c => c.NetworkId) + 1;
				_configured.Add(config);
			}
			StandInHost.Print("[wifi] network added: " + config.Ssid);
			return config.NetworkId;
		}

		/// <summary>Connecting to a configured network makes it the current one (same address).</summary>
		public bool EnableNetwork(int netId, bool disableOthers)
		{
			// disableOthers is ignored, so the other configured networks stay enabled; Android
			// disables them when it is true.
			WifiConfiguration c;
			lock (_configured) c = _configured.FirstOrDefault(x => x.NetworkId == netId);
			if (c == null || !StandInHost.WifiEnabled)
				return false;
			StandInHost.WifiSsid = (c.Ssid ?? string.Empty).Trim('"');
			if (!string.IsNullOrEmpty(c.Bssid))
				StandInHost.WifiBssid = c.Bssid;
			StandInHost.Print("[wifi] connected to " + StandInHost.WifiSsid);
			return true;
		}

		/// <summary>
		/// Disconnect, Reconnect and SaveConfiguration only return true. The StandInHost connection
		/// stays as it is and nothing is saved, whereas Android drops or restores the association
		/// and writes the configuration.
		/// </summary>
		public bool Disconnect() { return true; }
		public bool Reconnect() { return true; }
		public bool SaveConfiguration() { return true; }

		public MulticastLock CreateMulticastLock(string tag) { return new MulticastLock(tag); }

		public sealed class MulticastLock : Java.Lang.Object
		{
			readonly string _tag;
			int _count;

			internal MulticastLock(string tag) { _tag = tag; }

			public void Acquire() { System.Threading.Interlocked.Increment(ref _count); }

			public void Release()
			{
				if (System.Threading.Interlocked.Decrement(ref _count) < 0)
				{
					_count = 0;
					throw new Java.Lang.UnsupportedOperationException("MulticastLock under-locked " + _tag);
				}
			}
		}
	}
}

namespace Android.Provider
{
	public sealed class Settings : Java.Lang.Object
	{
		public const string ActionWifiSettings = "android.settings.WIFI_SETTINGS";

		public sealed class Secure : Java.Lang.Object
		{
			public const string AndroidId = "android_id";

			public static string GetString(Android.Content.ContentResolver resolver, string name)
			{
				// Only android_id is known here and the resolver is ignored; any other name gives
				// null, while Android returns the stored secure setting.
				return name == AndroidId ? StandInHost.AndroidId : null;
			}
		}
	}
}

namespace Android.Accounts
{
	public class Account : Java.Lang.Object
	{
		public Account(string name, string type) { Name = name; Type = type; }
		public string Name { get; private set; }
		public string Type { get; private set; }
	}

	/// <summary>The Google accounts listed in StandInHost.GoogleAccounts.</summary>
	public class AccountManager : Java.Lang.Object
	{
		public static AccountManager Get(Android.Content.Context context)
		{
			return (AccountManager)context.GetSystemService(Android.Content.Context.AccountService);
		}

		public Account[] GetAccountsByType(string type)
		{
			if (type != "com.google")
				return new Account[0];
			lock (StandInHost.GoogleAccounts)
				return StandInHost.GoogleAccounts.Select(n => new Account(n, type)).ToArray();
		}

		public Account[] Accounts { get { return GetAccountsByType("com.google"); } }
	}
}

namespace Android.Appwidget
{
	/// <summary>The home screen's widget host: ids of placed widgets and the views last sent to them.</summary>
	public class AppWidgetManager : Java.Lang.Object
	{
		public const string ActionAppwidgetUpdate = "android.appwidget.action.APPWIDGET_UPDATE";
		public const string ActionAppwidgetEnabled = "android.appwidget.action.APPWIDGET_ENABLED";
		public const string ActionAppwidgetDisabled = "android.appwidget.action.APPWIDGET_DISABLED";
		public const string ActionAppwidgetDeleted = "android.appwidget.action.APPWIDGET_DELETED";
		public const string ExtraAppwidgetIds = "appWidgetIds";

		static readonly AppWidgetManager _instance = new AppWidgetManager();

		public static AppWidgetManager GetInstance(Android.Content.Context context) { return _instance; }

		public int[] GetAppWidgetIds(Android.Content.ComponentName provider)
		{
			lock (StandInHost.WidgetProviders)
				return StandInHost.WidgetProviders.Where(kv => kv.Value == provider.ClassName).Select(kv => kv.Key).OrderBy(i => i).ToArray();
		}

		public void UpdateAppWidget(int appWidgetId, Android.Widget.RemoteViews views)
		{
			lock (StandInHost.WidgetProviders)
			{
				if (!StandInHost.WidgetProviders.ContainsKey(appWidgetId))
					return;
				StandInHost.WidgetViewsById[appWidgetId] = views;
			}
			StandInHost.Print("[widget " + appWidgetId + "] " + views.Describe());
		}

		public void UpdateAppWidget(int[] appWidgetIds, Android.Widget.RemoteViews views)
		{
			foreach (var id in appWidgetIds)
				UpdateAppWidget(id, views);
		}

		public void UpdateAppWidget(Android.Content.ComponentName provider, Android.Widget.RemoteViews views)
		{
			UpdateAppWidget(GetAppWidgetIds(provider), views);
		}
	}

	/// <summary>Receiver that turns the widget broadcasts into OnUpdate/OnEnabled/OnDeleted/OnDisabled.</summary>
	public class AppWidgetProvider : Android.Content.BroadcastReceiver
	{
		public AppWidgetProvider() { }

		protected AppWidgetProvider(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public override void OnReceive(Android.Content.Context context, Android.Content.Intent intent)
		{
			var ids = intent.GetIntArrayExtra(AppWidgetManager.ExtraAppwidgetIds);
			// Only these four actions are handled. Android's provider also handles the
			// options-changed and restored broadcasts, which fall through with no call here.
			switch (intent.Action)
			{
				case AppWidgetManager.ActionAppwidgetUpdate:
					if (ids != null && ids.Length > 0)
						OnUpdate(context, AppWidgetManager.GetInstance(context), ids);
					break;
				// Deleted reads the id array here; Android's provider reads the single appWidgetId
				// extra and passes it on as a one-element array.
				case AppWidgetManager.ActionAppwidgetDeleted:
					if (ids != null && ids.Length > 0)
						OnDeleted(context, ids);
					break;
				case AppWidgetManager.ActionAppwidgetEnabled:
					OnEnabled(context);
					break;
				case AppWidgetManager.ActionAppwidgetDisabled:
					OnDisabled(context);
					break;
			}
		}

		public virtual void OnUpdate(Android.Content.Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds) { }
		public virtual void OnDeleted(Android.Content.Context context, int[] appWidgetIds) { }
		public virtual void OnEnabled(Android.Content.Context context) { }
		public virtual void OnDisabled(Android.Content.Context context) { }
	}
}
