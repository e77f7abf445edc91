using System;
using System.Collections.Generic;
using System.Linq;
using FENTETRO.Nevo.EPG;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services.EPG.Model;

namespace FENTETRO.Nevo.Controls.EPG.TitleData
{
    /// <summary>
    /// The guide's airings on the timeline. Each channel's airings are kept in time order and linked
    /// to their neighbours (Previous, Next), so a guide cell can follow the airing after the one it
    /// shows as data arrives. Added airings also go to the ProgramManager's time index. The current
    /// window is the visible stretch (DefaultVisibleWindowMinutes) from the window start; when the
    /// timeline expires a block, the airings that ended within it are dropped.
    /// </summary>
    public class ChannelGuide : Timeline
    {
        /// <summary>
        /// Blocks loaded at least at a time: the two hours the guide shows.
        /// </summary>
        public const int PreLoadingBlocks = DefaultVisibleWindow;

        public delegate void AiringEventHandler(int index, TvAiring airing);

        /// <summary>
        /// Raised for each airing taken in, with the index of its channel in the line-up (-1 when the
        /// line-up has no such channel).
        /// </summary>
        public event AiringEventHandler AiringAdded;

        private readonly object _lock = new object();
        private readonly Dictionary<string, List<TvAiring>> _airings = new Dictionary<string, List<TvAiring>>();
        private readonly int _channelCount;

        public ChannelGuide(DateTime initTime, int channelCount) : base(initTime)
        {
            _channelCount = channelCount;
        }

        /// <summary>
        /// Takes an airing in at its place in its channel's list. An airing at a start time the channel
        /// already has is the same slot and is left out.
        /// </summary>
        public void Add(TvAiring airing)
        {
            if (airing == null)
            {
                return;
            }

            lock (_lock)
            {
                List<TvAiring> list;
                if (!_airings.TryGetValue(airing.ChannelKey, out list))
                {
                    list = new List<TvAiring>();
                    _airings[airing.ChannelKey] = list;
                }

                int pos = list.Count;
                while (pos > 0 && list[pos - 1].AiringTime >= airing.AiringTime)
                {
                    pos--;
                }
                if (pos < list.Count && list[pos].AiringTime == airing.AiringTime)
                {
                    return;
                }

                list.Insert(pos, airing);
                airing.Previous = pos > 0 ? list[pos - 1] : null;
                airing.Next = pos + 1 < list.Count ? list[pos + 1] : null;
                if (airing.Previous != null)
                {
                    airing.Previous.Next = airing;
                }
                if (airing.Next != null)
                {
                    airing.Next.Previous = airing;
                }
            }

            ProgramManager.Instance.Add(airing);

            if (AiringAdded != null)
            {
                AiringAdded(Array.FindIndex(ChannelManager.Instance.Channels,
                    t => TvChannel.GetChannelKey(t.SourceId, t.Channel) == airing.ChannelKey), airing);
            }
        }

        /// <summary>
        /// The empty blocks from offset (relative to the window start), count at most, in one run.
        /// </summary>
        public Dictionary<int, DateTime> GetEmptyBlocks(int offset, int count)
        {
            return GetEmptyBlocks(offset, count, null);
        }

        /// <summary>
        /// A row per channel of the line-up with its airings in the current window. All and Favorites
        /// give every channel (the favourites are the room's, the view picks them); HD, PPV and Music
        /// give the channels of that kind.
        /// </summary>
        public IList<ChannelGuideResult> GetCurrentWindow(ChannelFilter filter)
        {
            DateTime start = this[0];
            DateTime end = start.AddMinutes(DefaultVisibleWindowMinutes);
            var results = new List<ChannelGuideResult>(_channelCount);
            foreach (TvChannel channel in ChannelManager.Instance.Channels)
            {
                if (InFilter(channel, filter))
                {
                    results.Add(new ChannelGuideResult(channel,
                        GetAirings(TvChannel.GetChannelKey(channel.SourceId, channel.Channel), start, end)));
                }
            }
            return results;
        }

        /// <summary>
        /// The channel's airing running at the window start, or else the first to start within the
        /// window; null when none is loaded.
        /// </summary>
        public TvAiring GetFirstAiringInWindow(string channelKey)
        {
            DateTime start = this[0];
            return GetAirings(channelKey, start, start.AddMinutes(DefaultVisibleWindowMinutes)).FirstOrDefault();
        }

        /// <summary>
        /// Drops the airings that ended by the end of the expired block (they are the first of each
        /// list) and clears the block from the ProgramManager.
        /// </summary>
        protected override void ClearBlockData(int blockIndex, DateTime blockTime)
        {
            DateTime end = blockTime.AddMinutes(TimelineIntervalMinutes);
            int removed = 0;
            lock (_lock)
            {
                foreach (List<TvAiring> list in _airings.Values)
                {
                    int n = 0;
                    while (n < list.Count && list[n].AiringEndTime <= end)
                    {
                        n++;
                    }
                    if (n > 0)
                    {
                        list.RemoveRange(0, n);
                        if (list.Count > 0)
                        {
                            list[0].Previous = null;
                        }
                        removed += n;
                    }
                }
            }
            Debug.DebugWriteLine(string.Format("*** ChannelGuide: block {0} ({1}) expired, {2} airing(s) dropped", blockIndex, blockTime, removed));

            ProgramManager.Instance.ClearTimeBlock(blockTime);
        }

        private List<TvAiring> GetAirings(string channelKey, DateTime start, DateTime end)
        {
            lock (_lock)
            {
                List<TvAiring> list;
                if (!_airings.TryGetValue(channelKey, out list))
                {
                    return new List<TvAiring>();
                }
                return list.Where(t => t.AiringEndTime > start && t.AiringTime < end).ToList();
            }
        }

        private static bool InFilter(TvChannel channel, ChannelFilter filter)
        {
            switch (filter)
            {
                case ChannelFilter.HD:
                    return channel.IsHDChannel;
                case ChannelFilter.PPV:
                    return channel.IsPPVChannel;
                case ChannelFilter.Music:
                    return channel.IsMusicChannel;
                default:
                    return true;
            }
        }
    }
}
