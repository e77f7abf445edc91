/*
 * Static facade over an IWiFiManager that the consumer assigns to NevoWiFiManager. Until it is
 * assigned, each property returns a fallback value instead of throwing.
 */
using System;

using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.NevoCommon.Interfaces;

namespace FENTETRO.Nevo.Flow.Abstract
{
   public class WiFiManager
   {
      #region FIELDS
      /// <summary>Instance of Nevo WiFi manager. To be assigned from consumer.</summary>
      public static IWiFiManager NevoWiFiManager;
      #endregion

      #region PROPERTIES
      public static String IPAddress
      {
         // The fallback is String.Empty for the text properties and false for IsWiFiEnabled.
         get { return NevoWiFiManager == null ? String.Empty : NevoWiFiManager.IPAddress; }
      }

      public static Boolean IsWiFiEnabled
      {
         get { return NevoWiFiManager == null ? false : NevoWiFiManager.IsWiFiEnabled; }
      }

      public static String MACAddress
      {
         get { return NevoWiFiManager == null ? String.Empty : NevoWiFiManager.MACAddress; }
      }

      public static String SSID
      {
         get { return NevoWiFiManager == null ? String.Empty : NevoWiFiManager.SSID; }
      }
      #endregion
   }
}
