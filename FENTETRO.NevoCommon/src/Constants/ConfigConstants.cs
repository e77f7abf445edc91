/*
 * Holds configuration limits (12 rooms, 16 devices per room) and the default button theme name.
 */
namespace FENTETRO.NevoCommon.Constants {
    public class ConfigConstants {
        public static int MaxRoomsCount = 12;
        public static int MaxRoomDeviceCount = 16;
        public static string DefaultButtonThemeName = "Black";
    }
}
