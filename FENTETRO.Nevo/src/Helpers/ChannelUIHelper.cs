/*
 * Builds ChannelLogo drawables and display names for TV channels, looking channels up by key in
 * ChannelManager.Instance; the key-based methods return null when no channel matches.
 */
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.EPG;
using FENTETRO.Nevo.EPG;
using FENTETRO.NevoCommon;
using FENTETRO.Services.EPG.Model;
using System.Drawing;

namespace FENTETRO.Nevo.Helpers
{
    public static class ChannelUIHelper
    {
        /// <summary>
        /// Default logo size used by the key-based GetChannelLogo, together with a size-9 theme
        /// font and a gray tint.
        /// </summary>
        internal const int LogoHeight = 18;
        internal const int LogoWidth = 46;

        internal static Drawable GetChannelLogo(string channelKey, GuideResources resources, NevoTheme theme)
        {
            TvChannel channel = ChannelManager.Instance[channelKey];
            Drawable dr = null;
            if (channel != null)
            {
                Drawable ch = new ChannelLogo(resources.GetChanResource(channel.SourceId),
                                    channel.DisplayName,
                                    theme.GetFont(9), Color.Gray, LogoWidth, LogoHeight);
                dr = ch;
            }
            return dr;
        }

        /// <summary>
        /// Needs no channel lookup: the caller supplies name, source id, font, tint and size, and
        /// null comes back only when resources is null.
        /// </summary>
        internal static Drawable GetChannelLogo(string channelName, int chanSourceId, GuideResources resources, GLFont font, Color tint, int width, int height)
        {
            Drawable dr = null;
            if (resources != null)
            {
                Drawable ch = new ChannelLogo(resources.GetChanResource(chanSourceId),
                                    channelName,
                                    font, tint, width, height);
                dr = ch;
            }
            return dr;
        }

        internal static string GetChannelName(string channelKey)
        {
            TvChannel channel = ChannelManager.Instance[channelKey];
            string name = null;
            if (channel != null)
            {
                name = channel.DisplayName;
            }
            return name;
        }
    }
}
