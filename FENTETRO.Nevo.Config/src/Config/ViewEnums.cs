using System.ComponentModel;
using System.Reflection;

namespace Config
{
    /// <summary>
    /// Separate namespace from the rest of Config; reached through "using Config".
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum AlignType
    {
        Left = 0,
        Center = 1,
        Right = 2
    }

    [Obfuscation(Exclude = true)]
    public enum DeviceViewPortraitMode
    {
        /// <summary>
        /// The description is a settings string resource key.
        /// </summary>
        [Description("settings_DeviceViewGrid")]
        GridView = 0,
        [Description("settings_DeviceViewWheel")]
        WheelView = 1,
        // The default setting: the view picks grid or wheel by the number of devices.
        FitToScreenHeight = 2,

        // Other spellings, as the portrait device list writes them.
        Grid = GridView,
        Wheel = WheelView
    }
}
