/*
 * Shared pixel sizes and text-length limits for menus, icons, entry fields and content
 * backgrounds.
 */
namespace FENTETRO.Nevo
{
        public class NevoConstants
        {
        // Landing Menu
        public const int LandingMenuItemHeight = 75;

        // Menu
        public const int MenuItemHeight = 48;
        /// <summary>
        /// Lower and upper bounds for a menu item's width in pixels.
        /// </summary>
        public const int MenuItemMinimumWidth = 180;
        public const int MenuItemMaximumWidth = 450;

        // Icons
        public const int SmallIconSize = 36;

        // Max Lengths
        public const int MaxKeyLabelLength = 30;
        public const int MaxDeviceNameLength = 56;
        public const int MaxDeviceModelEntryLength = 30;
        public const int MaxDeviceBrandEntryLength = 30;
        /// <summary>
        /// The codeset entry takes at most 4 characters, against 30 for model and brand.
        /// </summary>
        public const int MaxDeviceCodesetEntryLength = 4;
        public const int MaxUserNameEntryLength = 56;
        public const int MaxRoomNameLength = 56;
        public const int DefaultMaxTextLength = 30;
        public const int MaxMiniRemoteNameLength = 30;

        // Content background length
        public const int ContentBackgrounWidth_768 = 768;
        /// <summary>
        /// Each content background pair gives a height for a width whose value matches the name's
        /// suffix.
        /// </summary>
        public const int ContentBackgrounHeight_768 = 506;

        public const int ContentBackgrounWidth_800 = 800;
        public const int ContentBackgrounHeight_800 = 636;

        public const int ContentBackgrounWidth_1024 = 1024;
        public const int ContentBackgrounHeight_1024 = 240;

        public const int ContentBackgrounWidth_1280 = 1280;
        public const int ContentBackgrounHeight_1280 = 245;

        public const int ContentBackgrounWidth_600 = 600;
        public const int ContentBackgrounHeight_600 = 506;
    }
}
