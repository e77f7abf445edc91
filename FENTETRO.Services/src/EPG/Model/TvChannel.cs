/*
 * Builds channel models from listings data. ChannelImages flattens an image array into parallel
 * arrays, MediaDetails copies one image's caption, url and size, and TvChannel copies the listing
 * fields and folds the channel's source attributes into one byte of bit flags. That byte drives
 * the HD, music and pay-per-view properties, which CheckFilter combines with SourceType to answer
 * channel filters. GetChannelKey produces the same "sourceId-channel" form as TvAiring.ChannelKey.
 */
using System;

using FENTETRO.Services.EPG.Model;

using FENTETRO.Services.Rovi;

using SourceType = FENTETRO.Services.EPG.Model.SourceType;

namespace FENTETRO.Services.EPG.Model
{
    /// <summary>
    /// The five arrays share one length, and element i of each comes from images[i]. When the
    /// images argument is null, every array stays null and Count is 0.
    /// </summary>
    [Serializable]
    public class ChannelImages
    {
        public string Channel;
        public int?[] ImageFormat;
        public int?[] ImageFormatId;
        public int?[] ImageHeight;
        public string[] ImageUrls;
        public int?[] ImageWidth;

        public ChannelImages()
        {
        }

        /// <summary>
        /// This constructor and the next do the same copy for two different image source types.
        /// </summary>
        public ChannelImages(string channel, ImageGrid[] images)
        {
            Channel = channel;
            if(images != null)
            {
                ImageUrls = new string[images.Length];
                ImageWidth = new int?[images.Length];
                ImageHeight = new int?[images.Length];
                ImageFormat = new int?[images.Length];
                ImageFormatId = new int?[images.Length];
                for(int i = 0; i < images.Length; i++)
                {
                    ImageUrls[i] = images[i].ImageUrl;
                    ImageWidth[i] = images[i].ImageHorizontalResolution;
                    ImageHeight[i] = images[i].ImageVerticalResolution;
                    // The image format is stored as a nullable int.
                    ImageFormat[i] = (int?) images[i].ImageFormat;
                    ImageFormatId[i] = images[i].ImageFormatId;
                }
            }
        }

        public ChannelImages(string channel, Rovi.Image[] images)
        {
            Channel = channel;
            if(images != null)
            {
                ImageUrls = new string[images.Length];
                ImageWidth = new int?[images.Length];
                ImageHeight = new int?[images.Length];
                ImageFormat = new int?[images.Length];
                ImageFormatId = new int?[images.Length];
                for(int i = 0; i < images.Length; i++)
                {
                    ImageUrls[i] = images[i].ImageUrl;
                    ImageWidth[i] = images[i].ImageHorizontalResolution;
                    ImageHeight[i] = images[i].ImageVerticalResolution;
                    ImageFormat[i] = (int?) images[i].ImageFormat;
                    ImageFormatId[i] = images[i].ImageFormatId;
                }
            }
        }

        public int Count
        {
            get { return (ImageUrls != null ? ImageUrls.Length : 0); }
        }
    }

    public class MediaDetails
    {
        public string Caption;
        public int? Height;
        public string Url;
        public int? Width;

        public MediaDetails(FENTETRO.Services.RoviMedia.Image image)
        {
            Caption = image.ImageCaption;
            Url = image.ImageUrl;
            Width = image.ImageHorizontalResolution;
            Height = image.ImageVerticalResolution;
        }
    }

    public sealed class ServiceProviderType
    {
        public const string Broadcast = "Boradcast";

        public const string Cable = "Cable";

        public const string Satellite = "Satellite";
    }

    [Serializable]
    public class TvChannel
    {
        public string Channel;
        public string DisplayName;
        public string FullName;
        public string DisplayChannel;
        public ChannelImages Images;
        public string ServiceType;
        public int SourceId;
        public SourceType SourceType;
        public string VirtualChannelNumber;

        /// <summary>
        /// Each bit is a flag: 1 marks HD, 2 marks pay-per-view and 4 marks music, as the getters
        /// below read them.
        /// </summary>
        private byte _sourceAttributeTypes = 0;

        public TvChannel()
        {
        }

        public TvChannel(ListingsChannel channel)
        {
            SourceId = channel.SourceId;
            Channel = channel.Channel ;
            DisplayChannel = Channel;
            VirtualChannelNumber = channel.VirtualChannelNumber;
            DisplayName = channel.DisplayName;
            SourceType = (SourceType) channel.SourceType;
            FullName = channel.FullName;
            ServiceType = channel.ServiceType;
            if (channel.SourceAttributeTypes != null)
            {
                foreach (var sourceAttributeType in channel.SourceAttributeTypes)
                {
                    // Each attribute value is cast to byte, which keeps only its low eight bits,
                    // and ORed in. For example, values 1 and 4 give 5, so both IsHDChannel and
                    // IsMusicChannel become true.
                    this._sourceAttributeTypes = (byte) (this._sourceAttributeTypes | (byte)sourceAttributeType);
                }
            }
            
            // Without listing images, Images stays null and HasImages is false.
            if(channel.ChannelImages != null && channel.ChannelImages.Length > 0)
            {
                Images = new ChannelImages(channel.Channel, channel.ChannelImages);
            }
        }

        public string ChannelFavoriteName
        {
            // For example, Channel "5", DisplayName "Local" and flags 5 give "5-Local-5".
            get { return Channel + "-" + DisplayName + "-" + _sourceAttributeTypes.ToString(); }
        }

        public bool HasImages
        {
            get { return (Images != null && Images.Count > 0); }
        }

        public string ImageUrl
        {
            // Only the first image url is returned; the result is null when there are no images.
            get { return ((Images != null && Images.ImageUrls != null) ? Images.ImageUrls[0] : null); }
        }

        public bool IsHDChannel
        {
            get { return ((this._sourceAttributeTypes & 1) != 0); }
        }

        public bool IsMusicChannel
        {
            get { return ((_sourceAttributeTypes & 4) != 0); }
        }

        public bool IsPPVChannel
        {
            // Pay-per-view needs both the flag bit and a SourceType of PPV.
            get { return ((_sourceAttributeTypes & 2) != 0 && (SourceType == SourceType.PPV)); }
        }

        public bool CheckFilter(ChannelFilterTypes filter)
        {
            switch(filter)
            {
                case ChannelFilterTypes.HighDefinition:
                    return IsHDChannel;
                case ChannelFilterTypes.Music:
                    return IsMusicChannel;
                case ChannelFilterTypes.Pay_Per_View:
                    return IsPPVChannel;
                case ChannelFilterTypes.Premium:
                    return SourceType == SourceType.Premium;
                case ChannelFilterTypes.Standard:
                    // Standard means a basic or broadcast source that is not flagged HD.
                    return (SourceType == SourceType.Basic || SourceType == SourceType.Broadcast) && IsHDChannel == false;
            }

            // Any filter value without a case above returns false.
            return false;
        }

        public static string GetChannelKey(int sourceId, string channel)
        {
            return string.Format("{0}-{1}", sourceId, channel);
        }
    }
}
