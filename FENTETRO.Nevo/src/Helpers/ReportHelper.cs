using System;
using System.Globalization;
using System.Text;
using System.Xml.Linq;
using FENTETRO.Services;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Helpers
{
  /// <summary>
  /// Sends the user's configuration and the usage and system reports to the QuickSet online
  /// service. SetupManager opens the online session (OEM id, user id) and the calls go through
  /// QsOnlineManager: configurations to StoreUserConfiguration, reports to SubmitReport on the
  /// reporting URL. Each method returns true when the service took the data.
  /// </summary>
  public static class ReportHelper
  {
    public const string DeviceUsageReportType = "DeviceUsage";
    public const string SystemInfoReportType = "SystemInfo";
    public const int ReportVersion = 1;

    /// <summary>
    /// Stores the configuration XML (UTF-8) under the user's e-mail and the label (null = the
    /// user's default configuration).
    /// </summary>
    public static bool StoreUserConfiguration(string email, string configuration, string label)
    {
      bool done = SetupManager.Singleton.StoreUserConfigurationOnline(email, Encoding.UTF8.GetBytes(configuration ?? string.Empty), label);
      Debug.DebugWriteLine(string.Format("Store configuration online for {0}: {1}", email, done));
      return done;
    }

    /// <summary>
    /// Submits the configuration XML as the device usage report of the user (report id = e-mail)
    /// from this tablet (MAC). On success the report time is kept in AppSettings, so the next one
    /// goes no sooner than OnlineHelper allows.
    /// </summary>
    public static bool SubmitDeviceUsage(string email, string mac, string configuration)
    {
      bool done = SetupManager.Singleton.SubmitReportOnline(DeviceUsageReportType, ReportVersion, email, mac,
        Encoding.UTF8.GetBytes(configuration ?? string.Empty));
      if (done)
        AppSettings.Instance.LastUsageReportUtc = DateTime.UtcNow.Ticks;
      Debug.DebugWriteLine(string.Format("Submit device usage online for {0}: {1}", email, done));
      return done;
    }

    /// <summary>
    /// Submits the tablet's system information as one XML element, e.g.
    /// &lt;SystemInfo Email=".." MAC=".." Name="" IPAddress=".." Region="1" OSVersion=".."
    /// SerialNumber=".." UniqueIdentifier=".." Model=".." Screen="1920x1080"/&gt;.
    /// </summary>
    public static bool SubmitSystemInfo(string email, string mac, string name, string ipAddress, int region,
      string osVersion, string serialNumber, string uniqueIdentifier, string model, string screen)
    {
      XElement info = new XElement("SystemInfo",
        new XAttribute("Email", email ?? string.Empty),
        new XAttribute("MAC", mac ?? string.Empty),
        new XAttribute("Name", name ?? string.Empty),
        new XAttribute("IPAddress", ipAddress ?? string.Empty),
        new XAttribute("Region", region.ToString(CultureInfo.InvariantCulture)),
        new XAttribute("OSVersion", osVersion ?? string.Empty),
        new XAttribute("SerialNumber", serialNumber ?? string.Empty),
        new XAttribute("UniqueIdentifier", uniqueIdentifier ?? string.Empty),
        new XAttribute("Model", model ?? string.Empty),
        new XAttribute("Screen", screen ?? string.Empty));

      bool done = SetupManager.Singleton.SubmitReportOnline(SystemInfoReportType, ReportVersion, email, mac,
        Encoding.UTF8.GetBytes(info.ToString(SaveOptions.DisableFormatting)));
      Debug.DebugWriteLine(string.Format("Submit system info online for {0}: {1}", email, done));
      return done;
    }
  }
}
