/*
 * Holds guide settings that XmlSerializer can read and write: country, locale, postal code,
 * service identity, and lists of channels, shows, favorites and filters. Both constructors call
 * Init so the list properties start out empty rather than null. Clone builds a new instance with
 * its own copies of the lists and shares the current event subscribers. The two Fire methods raise
 * the parameterless change events.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace FENTETRO.Nevo.Config
{
    /// <summary>
    /// Represents settings for guides. Supports Xml serialization.
    /// </summary>
    [System.Xml.Serialization.XmlRoot("GuideSettings")]
    public class GuideSettings : NevoBase
    {
        #region Constructors

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances while reading
        /// XML.
        /// </summary>
        public GuideSettings()
        {
            Init();
        }

        public GuideSettings(string country)
        {
            this.Country = country;
            Init();
        }

        #endregion

        #region ClassMembers

        /// <summary>
        /// Country in ISO format.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("CountryCode")]
        public string Country { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("DeviceRegistrationNumber")]
        public int DeviceRegistrationNumber { get; set; }

        /// <summary>
        /// XmlArray wraps the items in one Favorites element, while the XmlElement on Filters
        /// writes each value as a separate Filters element with no wrapper.
        /// </summary>
        [XmlArray("Favorites")]
        public List<string> Favorites { get; set; }

        /// <summary>
        /// The guide filter active during last usage of guide. Can be used as default for next session.
        /// </summary>
        [XmlElement("Filters")]
        public List<uint> Filters { get; set; }

        /// <summary>
        /// List of channels that the consumer selected to be included in the grid.
        /// </summary>
        [XmlArray("Channels")]
        public List<string> IncludedChannels { get; set; }

        /// <summary>
        /// Full list of channel numbers available in current guide.
        /// </summary>
        [XmlArray("ChannelNumbers")]
        public List<string> ChannelNumbers { get; set; }

        /// <summary>
        /// Language code
        /// </summary>
        [XmlElement("Locale")]
        public string Locale { get; set; }

        /// <summary>
        /// List of shows that grid should highlight for the consumer.
        /// </summary>
        [XmlArray("MyShows")]
        public List<string> MyShows { get; set; }

        [XmlElement("PostalCode")]
        public string PostalCode { get; set; }

        [XmlElement("ServiceId")]
        public int ServiceId { get; set; }

        [XmlElement("ServiceName")]
        public string ServiceName { get; set; }

        [XmlElement("ServiceType")]
        public string ServiceType { get; set; }

        /// <summary>
        /// ChannelNumbers and Locale are not set here, so they stay null until assigned or read
        /// from XML.
        /// </summary>
        private void Init()
        {
            IncludedChannels = new List<string>();
            MyShows = new List<string>();
            Favorites = new List<string>();
            Filters = new List<uint>();
        }

        /// <summary>
        /// Each list is copied into a new list, so adding to or removing from the clone's lists
        /// leaves this instance's lists unchanged.
        /// </summary>
        public GuideSettings Clone()
        {
            GuideSettings clone = new GuideSettings();
            clone.Country = this.Country;
            clone.Locale = this.Locale;
            clone.PostalCode = this.PostalCode;
            // When Filters is null, the clone keeps the empty list its constructor made, so the
            // clone never has a null Filters.
            if(Filters != null)
            {
                clone.Filters = new List<uint>(Filters);
            }
            clone.ServiceType = this.ServiceType;
            clone.ServiceName = this.ServiceName;
            clone.ServiceId = this.ServiceId;
            
            clone.IncludedChannels = new List<string>();
            if (IncludedChannels != null)
            {
                clone.IncludedChannels.AddRange(IncludedChannels.ToArray());
            }

            clone.Favorites = new List<string>();
            if (Favorites != null)
            {
                clone.Favorites.AddRange(Favorites.ToArray());
            }
            // Inside the class this copies the delegate invocation list, so current subscribers
            // also receive the clone's events. Delegates are immutable, so later subscriptions to
            // either object do not affect the other.
            clone.FavoritesChanged = FavoritesChanged;

            clone.MyShows = new List<string>();
            if (MyShows != null)
            {
                clone.MyShows.AddRange(MyShows.ToArray());
            }

            clone.LikedProgramsChanged = LikedProgramsChanged;

            return clone;
        }

        #endregion

        #region Events
        public event EmptyDelegate FavoritesChanged;
        public event EmptyDelegate LikedProgramsChanged;

        public void FireFavoriteChannelsChanged()
        {
            // With no subscribers the event field is null, and the call becomes a no-op.
            if (FavoritesChanged != null)
            {
                FavoritesChanged();
            }
        }

        public void FireLikedProgramsChanged()
        {
            if (LikedProgramsChanged != null)
            {
                LikedProgramsChanged();
            }
        }

        /// <summary>
        /// Signature shared by both events: it takes no arguments and returns nothing.
        /// </summary>
        public delegate void EmptyDelegate();

        #endregion
    }
}
