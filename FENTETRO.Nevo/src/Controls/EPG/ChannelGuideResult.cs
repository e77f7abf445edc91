using System.Collections.Generic;
using FENTETRO.Services.EPG.Model;

namespace FENTETRO.Nevo.Controls.EPG
{
    /// <summary>
    /// One row of the guide window: a channel of the line-up and its airings in the window, in time
    /// order (empty when none are loaded). The airings stay linked to the ones after them (Next), so
    /// a row can run on past the window.
    /// </summary>
    public class ChannelGuideResult
    {
        public ChannelGuideResult(TvChannel channel, IList<TvAiring> airings)
        {
            Channel = channel;
            Airings = airings ?? new List<TvAiring>();
        }

        public TvChannel Channel { get; private set; }

        public IList<TvAiring> Airings { get; private set; }

        public string ChannelKey
        {
            get { return TvChannel.GetChannelKey(Channel.SourceId, Channel.Channel); }
        }
    }
}
