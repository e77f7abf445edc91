/*
 * Chooses a fixed screen orientation for a few specific tablets, found by the manufacturer and
 * model strings from SystemInfo. It also reports whether the device is one of the two listed
 * Motorola models. Both strings are lowercased and then matched exactly. Any unlisted model,
 * including one that only adds a suffix, gets ScreenOrientation.Unspecified from
 * GetDeviceOrientation and false from IsMotorolaXoom2.
 */
#region

using System;
using System.Linq;
using Android.Content.PM;
using FENTETRO.NevoCommon;

#endregion

namespace FENTETRO.Nevo.Utils
{
  internal class DeviceOrientationHelper
  {
      #region Private static const

      #region Manufacturers

      private const string Manufacturer_Amazon = "amazon";
      private const string Manufacturer_Motorola = "motorola";
      private const string Manufacturer_Sony = "sony";
      private const string Manufacturer_Vizio = "vizio";

      #endregion

      #region Models

      #region Motorola models

      private const string Motorolamodel_Xoom2 = "xoom 2";
      private const string MotorolaModel_Xoom2ME = "xoom 2 me";

      /// <summary>
      /// Holds both Motorola models, so the membership test in GetDeviceOrientation passes for
      /// either before the per-model branch picks the orientation.
      /// </summary>
      private static readonly String[] Motorola_Models = new[] {Motorolamodel_Xoom2, MotorolaModel_Xoom2ME};

      #endregion

      #region Vizo models

      private static readonly String[] Vizo_Models = new[] {"vtab1008"};

      #endregion

      #region Sony models

      private static readonly String[] Sony_Models = new[] {"tablet s"};

      #endregion

      #region Amazon models

      private static readonly String[] Amazon_Models = new[] {"kindle fire"};

      #endregion

      #endregion

      #endregion

      #region Internal static methods

      /// <summary>
      /// Starts from Unspecified and changes it only when both manufacturer and model match a
      /// listed pair. For example, "motorola" with "xoom 2 me" gives Portrait, "sony" with "tablet
      /// s" gives Landscape, and "sony" with any other model keeps Unspecified.
      /// </summary>
      internal static ScreenOrientation GetDeviceOrientation()
    {
      var orientation = ScreenOrientation.Unspecified;
      var manufacture = SystemInfo.Manufacturer.ToLower();
      var model = SystemInfo.Model.ToLower();

      switch (manufacture)
      {
          case Manufacturer_Motorola:
              // An unlisted Motorola model breaks out here, so neither orientation branch below
              // runs and the result stays Unspecified.
              if (!Motorola_Models.Contains(model)) 
                  break;

              if(string.Compare(Motorolamodel_Xoom2,model)==0)
                orientation = ScreenOrientation.Landscape;
              else if (string.Compare(MotorolaModel_Xoom2ME, model) == 0)
                orientation = ScreenOrientation.Portrait;

              break;
          case Manufacturer_Vizio:
              if (!Vizo_Models.Contains(model))
                  break;

              orientation = ScreenOrientation.Portrait;
              break;

          case Manufacturer_Sony:
              if (!Sony_Models.Contains(model))
                  break;

              orientation = ScreenOrientation.Landscape;
              break;

          // Only the exact model "kindle fire" gets Landscape; every other Amazon model keeps
          // Unspecified.
          case Manufacturer_Amazon: //all Amazon's device
              if (Amazon_Models.Contains(model))
                  orientation = ScreenOrientation.Landscape;
              break;
      }

      return orientation;
    }

      /// <summary>
      /// Returns true only when the lowercased manufacturer is "motorola" and the model is exactly
      /// "xoom 2" or "xoom 2 me". It uses the same matching as GetDeviceOrientation.
      /// </summary>
      internal static bool IsMotorolaXoom2()
      {
          var manufacture = SystemInfo.Manufacturer.ToLower();
          var model = SystemInfo.Model.ToLower();

          if (manufacture == Manufacturer_Motorola && Motorola_Models.Contains(model))
          {
              if (string.Compare(Motorolamodel_Xoom2, model) == 0 || string.Compare(MotorolaModel_Xoom2ME, model) == 0)
                  return true;
          }

          return false;
      }
      
      #endregion
  }
}
