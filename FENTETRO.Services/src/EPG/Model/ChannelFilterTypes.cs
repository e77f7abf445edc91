using System;


namespace FENTETRO.Services.EPG.Model
{
    [Serializable]
    public enum ChannelFilterTypes   //flags identifying which configurations are possible for a requested channel
    {
        /// <summary>
        /// The lower bits are all set, so All matches every flag defined below, including Adult.
        /// </summary>
        All = 0x0FFFFFFF,       //(Services can be any combination of the valid flags: 0x00....01 - 0x0FF.....0F)
        Standard = 0x01,
        HighDefinition = 0x02,
        Premium = 0x10,
        Sports = 0x20,
        Music = 0x40,
        Pay_Per_View = 0x80,
        Adult = 0x100,
        /// <summary>
        /// The channels the user picked for the line-up, and the favourite channels.
        /// </summary>
        MyChannels = 0x200,
        Favorites = 0x400,

        // Other spellings used by the guide views.
        ALL = All,
        BASIC = Standard,
        LimitedBasicChannel = Standard,
        HDTV = HighDefinition,
        PREMIUM = Premium,
        PremiumChannel = Premium,
        PPV = Pay_Per_View,
        ADULT = Adult
    }
}
