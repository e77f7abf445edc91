/*
 * Uploads the user's configuration file, weekly device usage data and a system-info record through
 * ReportHelper, tagged with the user's email or, when none is set, the system email. Both file
 * uploads first copy the configuration to NevoOnline.xml in the config folder and read that copy,
 * and they treat an empty result as failure. Configuration uploads are throttled by a static
 * timestamp shared by all calls, and usage uploads by a stored UTC tick count in AppSettings.
 */
using System;
using System.IO;
using System.Text;
using FENTETRO.Nevo.Config;
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Helpers
{
  public static class OnlineHelper
  {
    /// <summary>
    /// Seven days; usage is sent only when more time than this has passed since the stored report
    /// time.
    /// </summary>
    private static readonly TimeSpan UsageReportInterval = new TimeSpan(7, 0, 0, 0);
    /// <summary>
    /// Minutes that must pass between configuration uploads.
    /// </summary>
    private const int MinimumUploadTime = 10;

    /// <summary>
    /// MinValue lets the first upload after start go through; it is updated only after an upload is
    /// handed to ReportHelper.
    /// </summary>
    private static DateTime LastOnlineUpload = DateTime.MinValue;

    #region Private methods

    private static string GetUserEmail(Configuration config)
    {
      if (string.IsNullOrEmpty(config.Settings.UserEmail))
        return SystemInfo.Email;

      return config.Settings.UserEmail;
    }

    /// <summary>
    /// Copies the file first, overwriting any earlier copy, then reads the copy and joins its lines
    /// without line breaks. Any failure is logged and yields the text read so far, usually empty.
    /// </summary>
    private static string ReadConfig(string file)
    {
      StringBuilder sb = new StringBuilder();
      try
      {
        try
        {
          string backup = Path.Combine(NevoResourceManager.NevoConfigFolder, "NevoOnline.xml");
          File.Copy(file, backup, true);
          using (StreamReader sr = new StreamReader(backup))
          {
            String line;
            while ((line = sr.ReadLine()) != null)
            {
              sb.Append(line);
            }
          }
        }
        catch (Exception ioex) { Debug.WriteLine("Creating backup configuration: " + ioex.ToString()); }
      }
      catch (Exception ex)
      {
        Debug.WriteLine(ex.ToString());
      }

      return sb.ToString();
    }
    #endregion

    public static void SaveConfiguration(Configuration config, string configFile)
    {
      // E.g. with the last upload at 10:00, calls before 10:10 do nothing.
      if ((DateTime.Now - LastOnlineUpload).TotalMinutes >= MinimumUploadTime)
      {
        string xml = ReadConfig(configFile);
        if (!string.IsNullOrEmpty(xml))
        {
          Debug.DebugWriteLine("Saving config online...");
          ReportHelper.StoreUserConfiguration(GetUserEmail(config), xml, null);
          LastOnlineUpload = DateTime.Now;
        }
        else
          Debug.WriteLine("Safing config online error: serialization failed");
      }
    }

    public static void SaveDeviceUsage(Configuration config, string configFile)
    {
      DateTime usageReportTime = DateTime.UtcNow;

      DateTime? lastReportTime = null;
      // Zero means no stored report, so the first call always sends; otherwise the value is read
      // as UTC ticks.
      if (AppSettings.Instance.LastUsageReportUtc != 0)
        lastReportTime = new DateTime(AppSettings.Instance.LastUsageReportUtc, DateTimeKind.Utc);

      bool shouldSend = !lastReportTime.HasValue || usageReportTime.Subtract(lastReportTime.Value) > UsageReportInterval;

      Debug.DebugWriteLine(string.Format("Saving usage statistics online ({0})...", shouldSend));

      if (shouldSend)
      {
        string xml = ReadConfig(configFile);
        if (!string.IsNullOrEmpty(xml))
          ReportHelper.SubmitDeviceUsage(GetUserEmail(config), SystemInfo.MAC, xml);
        else
          Debug.WriteLine("Saving usage statistics online error: serialization failed");
      }
    }

    public static void SaveSystemInfo(Configuration config)
    {
      Debug.WriteLine("Saving system info online...");
      // Screen size is sent as width x height, e.g. "1280x800", and the region enum as its integer
      // value.
      ReportHelper.SubmitSystemInfo(GetUserEmail(config), SystemInfo.MAC, string.Empty,
        SystemInfo.IPAddress, (int)config.Settings.Region, SystemInfo.OSVersion,
        SystemInfo.SerialNumber, SystemInfo.UniqueIdentifier, SystemInfo.Model,
        string.Format("{0}x{1}", SystemInfo.Screen.Width, SystemInfo.Screen.Height));
    }
  }
}
