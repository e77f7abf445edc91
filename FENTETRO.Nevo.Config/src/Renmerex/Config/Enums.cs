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
        OK = 6,
        // The anchor of a control's current state; no template sets it yet.
        CurrentState = 7,

        // Other spellings, declared after the originals so the original name is the one
        // XmlSerializer writes. Full is the whole of a plain button; Center and Middle are the
        // select key in the middle of a navigation pad.
        Up = Top,
        Down = Bottom,
        Full = Button,
        Center = OK,
        Middle = OK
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
        Portal = 6,
        Hashi = 7,
        UUB3 = 8,
        Xtreme = 9,
        Xtreme1 = 10,
        XtremeL = 11,
        // The key map used when a room has no blaster.
        Outron = 12,
        // Demo mode: no blaster and no codeset database.
        All = 13,
        Unknown = 14,

        // Other spellings. The tablet's own IR emitter runs on QuickSet (BlasterManager opens
        // the QuickSet database for it), so LocalIR, IR and QS1 are QS.
        BLASTER_NONE = None,
        LocalIR = QS,
        IR = QS,
        QS1 = QS,
        BlasterUCE = UCE
    }

    public enum ControlMode
    {
        Loading = 0,
        Normal = 1,
        // Edited in a configuration tool: changes are not promoted to the device.
        ConfigTool = 2
    }

    public enum ControlStrategy
    {
        Default = 0,
        Blaster = 1,
        SimpleHTTP = 2,
        SimpleSerial = 3,
        NetworkPlayer = 4,
        Script = 5,

        // Other spellings. A device's strategy is Default unless set, and it is sent by IR; a
        // Blaster device is sent by IR through a network or Bluetooth blaster.
        IR = Default,
        IrNetworkOrBluetooth = Blaster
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
        Color_D = 20,

        // Other spellings: the shape names ButtonGroup switches on, in the same order as above,
        // and the names the key editor gives the four multi-function controls.
        lt_sq = Small_Button,
        smlt_sq = Medium_Button,
        w_lt = Large_Button,
        dot = Center_Button,
        ltup_rt = TopLeft_Button,
        rtup_lt = TopRight_Button,
        ltdown_rt = BottomLeft_Button,
        rtdown_lt = BottomRight_Button,
        slider = Slider,
        nav = Navigation,
        rocker = Rocker,
        rocker_small = SmallRocker,
        red = Color_Red,
        green = Color_Green,
        yellow = Color_Yellow,
        blue = Color_Blue,
        a = Color_A,
        b = Color_B,
        c = Color_C,
        d = Color_D,
        GestureButton = Navigation,
        ProgramSelectorButton = Slider,
        VolSelectorRocker = Rocker,
        ProgramSelectorRocker = SmallRocker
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
        DefaultLabel = 128,

        // Other spellings, as the key editor writes them. Each flag forbids what it names, so
        // NoReplace is Function and NoEdit is All; DefaultLabel keeps the template's label from
        // being replaced by a function name.
        NoIcon = Icon,
        IconDisabled = Icon,
        NoLabel = Label,
        LabelDisabled = Label,
        NoReplace = Function,
        NoRemove = Delete,
        NoEdit = All,
        LabelChangeRestriction = DefaultLabel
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
        NavSelect = 10,

        // Other spellings, as the power and input panels write them (FUNCTION: the input
        // picker's list of discrete input functions).
        FUNCTION = DiscreteInput,
        POWER_TOGGLE = Power,
        PowerToggle = Power,
        POWER_ON = PowerOn,
        POWER_OFF = PowerOff,
        Discrete = DiscreteInput,
        INPUT = Input,
        UP = NavUp,
        RIGHT = NavRight,
        LEFT = NavLeft,
        DOWN = NavDown,
        ENTER = NavSelect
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
        Unpicked = 20,

        // Another spelling: no page template.
        Unknown = None
    }

    [Obfuscation(Exclude = true)]
    public enum Regions
    {
        [Description("settings_USRegion")]
        US = 0,
        [Description("settings_RestOfWorldRegion")]
        ROW = 1,
        [Description("settings_CanadaRegion")]
        CA = 2,

        // Other spellings, with their original's description (the region settings page lists
        // every member by its description). EU is the rest of the world.
        [Description("settings_USRegion")]
        USA = US,
        [Description("settings_USRegion")]
        ChannelGuideUs = US,
        [Description("settings_RestOfWorldRegion")]
        EU = ROW,
        [Description("settings_CanadaRegion")]
        ChannelGuideCa = CA
    }

    public enum ShowMode
    {
        Default = 0,
        ShowOnlyLabel = 1,
        ShowOnlyIcon = 2,
        IconLabel = 3,

        // Other spellings, as the key editor, the button views and the device setup write them.
        // The key label dialog names the mode by what the edit replaces: a new label is sent with
        // ICON, a new icon with LABEL.
        Unknown = Default,
        LabelOnly = ShowOnlyLabel,
        TextOnly = ShowOnlyLabel,
        ICON = ShowOnlyLabel,
        IconOnly = ShowOnlyIcon,
        LABEL = ShowOnlyIcon,
        IconText = IconLabel,
        All = IconLabel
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
        HomeActivities = 16,
        // "V" codesets other than TiVo; loads Templates/Device/DVR_<region>.xml.
        DVR = 17,

        // Another spelling (Device.InitTemplate); the file name is upper-cased either way.
        TiVO = TIVO
    }

    /// <summary>
    /// Enum.ToString may print any of the names that share a value (Regions.US can print as
    /// "USA"), so names that pick a file are taken from the first declared member.
    /// </summary>
    internal static class EnumNames
    {
        internal static string First(Enum value)
        {
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (value.Equals(field.GetValue(null)))
                    return field.Name;
            }
            return value.ToString();
        }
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
