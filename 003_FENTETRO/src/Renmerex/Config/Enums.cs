using System;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Serialization;

namespace FENTETRO.Nevo.Config
{
    [Obfuscation(Exclude = true)]
    public enum Anchor
    {
        None = 0,
        Top = 1,
        Right = 2,
        Bottom = 3,
        Left = 4,
        Button = 5,
        OK = 6
    }

    [Obfuscation(Exclude = true)]
    public enum BinarySource
    {
        None = 0,
        Internal = 1,
        QSWebServices = 2
    }

    [Obfuscation(Exclude = true)]
    public enum BlasterVariant
    {
        None = 0,
        QS = 1,
        Polynesia = 2,
        WifiBridge = 3,
        UCE = 4,
        QSMini = 5,
        Portal = 6
    }

    public enum ControlMode
    {
        Loading = 0,
        Normal = 1
    }

    public enum ControlStrategy
    {
        Default = 0,
        Blaster = 1,
        SimpleHTTP = 2,
        SimpleSerial = 3
    }

    [Obfuscation(Exclude = true)]
    public enum ControlType
    {
        None = 0,
        Small_Button = 1,
        Medium_Button = 2,
        Large_Button = 3,
        Center_Button = 4,
        TopLeft_Button = 5,
        TopRight_Button = 6,
        BottomLeft_Button = 7,
        BottomRight_Button = 8,
        Slider = 9,
        Navigation = 10,
        Rocker = 11,
        SmallRocker = 12,
        Color_Red = 13,
        Color_Green = 14,
        Color_Yellow = 15,
        Color_Blue = 16,
        Color_A = 17,
        Color_B = 18,
        Color_C = 19,
        Color_D = 20
    }

    /// <summary>
    /// None and All are separate bits, not the empty and full sets; test each flag on its own.
    /// </summary>
    [Flags]
    public enum EditRestriction
    {
        /// <summary>
        /// No bit 1; the values start at 2.
        /// </summary>
        Icon = 2,
        Label = 4,
        Function = 8,
        Delete = 16,
        None = 32,
        All = 64,
        DefaultLabel = 128
    }

    public enum IPDeviceType
    {
        Default = 0,
        Boxee = 1,
        BoxeeTV = 2
    }

    public interface IStringResources
    {
        string[] GetResourceArray(string id);
        string GetResourceString(string id);
    }

    /// <summary>
    /// Stored in KeyLogEvent and written to XML by member name.
    /// </summary>
    [XmlRoot("KeyGroup")]
    [Obfuscation(Exclude = true)]
    public enum KeyGroup
    {
        None = 0,
        Power = 1,
        Input = 2,
        Digits = 3,
        Color = 4,
        MenuNav = 5,
        Vol = 6,
        Ch = 7,
        Extended = 8
    }

    [Obfuscation(Exclude = true)]
    public enum KeyType
    {
        None = 0,
        Power = 1,
        PowerOn = 2,
        PowerOff = 3,
        DiscreteInput = 4,
        Input = 5,
        NavUp = 6,
        NavRight = 7,
        NavLeft = 8,
        NavDown = 9,
        NavSelect = 10
    }

    [Obfuscation(Exclude = true)]
    public enum Languages
    {
        /// <summary>
        /// Descriptions are string resource keys, not display text.
        /// </summary>
        [Description("settings_EnglishLanguage")]
        English = 0,
        [Description("settings_EspanolLanguage")]
        Spanish = 1,
        [Description("settings_FranciasLanguage")]
        Franch = 2,
        /// <summary>
        /// Member names are used as they stand; renaming them would change persisted values.
        /// </summary>
        [Description("settings_NederlandsLanguage")]
        Nederland = 3
    }

    public enum PageTemplateType
    {
        None = 0,
        Nav7x1 = 1,
        Nav7x2 = 2,
        Nav6x1 = 3,
        Nav6x2 = 4,
        Nav3 = 5,
        Nav9 = 6,
        Slim2 = 7,
        Slim3 = 8,
        Slim3x2 = 9,
        Fat3x3 = 10,
        Slim3x3 = 11,
        Fat3x4 = 12,
        Slim3x4 = 13,
        Slim3x5 = 14,
        Digits = 15,
        Transport = 16,
        Lighting = 17,
        Thermostat = 18,
        Drapes = 19,
        /// <summary>
        /// Unpicked has no use in this code; Layout builds unpicked pages from Slim3x5.
        /// </summary>
        Unpicked = 20
    }

    [Obfuscation(Exclude = true)]
    public enum Regions
    {
        [Description("settings_USRegion")]
        US = 0,
        [Description("settings_RestOfWorldRegion")]
        ROW = 1
    }

    public enum ShowMode
    {
        Default = 0,
        ShowOnlyLabel = 1,
        ShowOnlyIcon = 2
    }

    [Obfuscation(Exclude = true)]
    public enum TemplateType
    {
        None = 0,
        TV = 1,
        Cable = 2,
        Satellite = 3,
        DirecTV = 4,
        DVD = 5,
        VCR = 6,
        TIVO = 7,
        AMP = 8,
        Receiver = 9,
        Misc_Audio = 10,
        CD = 11,
        Lighting = 12,
        Drapes = 13,
        HVAC = 14,
        GenericHomeControl = 15,
        HomeActivities = 16
    }

    /// <summary>
    /// Order is persisted by value; add new members only at the end.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum Verb
    {
        None = 0,
        MakeHoldBreak = 1,
        Make = 2,
        Break = 3,
        Hold = 4,
        Sleep = 5
    }
}
