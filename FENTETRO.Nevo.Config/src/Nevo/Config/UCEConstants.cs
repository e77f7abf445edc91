/*
 * Fixed tables for UCE activities: activity names mapped to key codes and codesets, key codes
 * mapped to string-resource ids, and name constants for the blaster, device type and room. The
 * lookup helpers read these tables. GetKeyFunctionLabel and GetUCEDeviceName turn their results
 * into localized text through StringResourcesManager, and GetKeyMap exports the supported key
 * codes.
 */
using System;
using System.Collections.Generic;

namespace FENTETRO.Nevo.Config
{
    public class UCEConstants
    {
        /// <summary>
        /// These values match the key codes in UCEActivityKeyCodes, so GetUCEDeviceName can switch
        /// on the result of GetActivityModeKey.
        /// </summary>
        public class UCEActivityMode
        {
            public const int Game = 5;
            public const int Movie = 3;
            public const int Music = 6;
            public const int Streamer = 4;
            public const int TV = 1;
        }

        public const string UCEBlasterName = "UCESetopBox";
        public const string UCEDeviceType = "O";
        public const string UCEDeviceTypeName = "UCE Activity";
        public const string UCERoomName = "UCEActivities";

        public static readonly Dictionary<string, int> UCEActivityKeyCodes = new Dictionary<string, int>
      {
        { "TV", 1 }, 
        { "Movie", 3 }, 
        { "Streamer", 4 }, 
        { "Game", 5 }, 
        { "Music", 6 }
      };

        public static readonly Dictionary<string, string> UCEActivityCodesets = new Dictionary<string, string>
      {
        { "TV", "O0001" },
        { "Movie", "O0003" },
        { "Streamer", "O0004" },
        { "Game", "O0005" },
        { "Music", "O0006" }
      };

        /// <summary>
        /// Keys are the supported key codes and values are string-resource ids; the entries are not
        /// in numeric order.
        /// </summary>
        public static readonly Dictionary<int, string> UCEKeyLabels = new Dictionary<int, string>
      {
        { 2, "func1" },
        { 46, "func35" },
        { 28, "func33" }, 
        { 29, "func38" }, 
        { 30, "func39" }, 
        { 31, "func40" }, 
        { 32, "func41" }, 
        { 33, "func42" }, 
        { 23, "func6" }, 
        { 24, "func7" }, 
        { 25, "func72" }, 
        { 26, "func4" }, 
        { 27, "func5" }, 
        { 42, "func8" }, 
        { 43, "func46" }, 
        { 44, "func36" }, 
        { 45, "func21" }, 
        { 38, "UCEfunct38" }, 
        { 39, "func25" }, 
        { 40, "func29" }, 
        { 41, "UCEfunct41" }, 
        { 34, "func27" }, 
        { 35, "func24" }, 
        { 36, "func26" }, 
        { 37, "func28" }, 
        { 11, "func9" }, 
        { 12, "func10" }, 
        { 13, "func11" }, 
        { 14, "func12" }, 
        { 15, "func13" }, 
        { 16, "func14" }, 
        { 17, "func15" }, 
        { 18, "func16" }, 
        { 19, "func17" }, 
        { 20, "func18" }, 
        { 21, "func51" }, 
        { 22, "UCEfunct22" }, 
        { 71, "func77" }, 
        { 72, "func78" }, 
        { 73, "func79" }, 
        { 74, "func80" }, 
        { 75, "func95" }
     };

        public static int GetActivityModeKey(string name)
        {
            int value = 0;
            // Empty or unknown names give 0, which matches no activity mode.
            if (!String.IsNullOrEmpty(name))
                UCEActivityKeyCodes.TryGetValue(name, out value);
            return value;
        }

        public static string GetCodeset(string name)
        {
            string value = String.Empty;
            // An empty name returns String.Empty, but an unknown non-empty name returns null,
            // because TryGetValue sets its out value to default on a miss.
            if (!String.IsNullOrEmpty(name))
                UCEActivityCodesets.TryGetValue(name, out value);
            return value;
        }

        public static string GetKeyFunctionLabel(int keycode)
        {
            string value = String.Empty;
            // On a miss TryGetValue sets value to null, so an unknown key code returns null rather
            // than an empty string.
            if (UCEKeyLabels.TryGetValue(keycode, out value))
                return StringResourcesManager.GetResourceString(value);
            else
                return value;
        }

        public static int[] GetKeyMap()
        {
            // The array follows the dictionary's enumeration order, so a caller that needs sorted
            // codes, such as for a binary search, must sort it; BlasterBinary's KeyMap setter
            // sorts on assignment.
            int[] keymap = new int[UCEKeyLabels.Count];
            UCEKeyLabels.Keys.CopyTo(keymap, 0);
            return keymap;
        }

        public static String GetUCEDeviceName(string UCEId)
        {
            String DeviceName = String.Empty;
            // A name that maps to no activity falls through every case and returns String.Empty;
            // e.g. "Movie" gives key 3 and the UCEActivity_Bluray resource.
            switch (GetActivityModeKey(UCEId))
            {
                case UCEActivityMode.TV:
                    DeviceName = StringResourcesManager.GetResourceString("UCEActivity_TV");
                    break;
                case UCEActivityMode.Movie:
                    DeviceName = StringResourcesManager.GetResourceString("UCEActivity_Bluray");
                    break;
                case UCEActivityMode.Streamer:
                    DeviceName = StringResourcesManager.GetResourceString("UCEActivity_DVR");
                    break;
                case UCEActivityMode.Game:
                    DeviceName = StringResourcesManager.GetResourceString("UCEActivity_Game");
                    break;
                case UCEActivityMode.Music:
                    DeviceName = StringResourcesManager.GetResourceString("UCEActivity_Music");
                    break;
            }
            return DeviceName;
        }
    }
}
