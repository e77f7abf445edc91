using System.Collections.Generic;
using System.Linq;
using FENTETRO.Nevo.Cache;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services.EPG.Model;

namespace FENTETRO.Nevo.EPG
{
    /// <summary>
    /// The channel line-ups of the guide's services, by service id. Init selects a service; the
    /// indexers and Channels read the selected service's line-up. CacheServiceChannels keeps a
    /// complete line-up in the CacheManager, so the service is still known after Reset until the
    /// cache is reset too.
    /// </summary>
    public class ChannelManager
    {
        private const string CacheKeyTemplate = "channels_{0}"; // = service id

        private static readonly ChannelManager _instance = new ChannelManager();

        private readonly Dictionary<int, TvChannel[]> _lineups = new Dictionary<int, TvChannel[]>();
        private int _serviceId;

        public static ChannelManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The selected service's channels in line-up order; places not set yet are left out.
        /// </summary>
        public TvChannel[] Channels
        {
            get
            {
                lock (_lineups)
                {
                    return CurrentLineup().Where(t => t != null).ToArray();
                }
            }
        }

        /// <summary>
        /// Places in the selected service's line-up, as many as Init made.
        /// </summary>
        public int Count
        {
            get
            {
                lock (_lineups)
                {
                    return CurrentLineup().Length;
                }
            }
        }

        public TvChannel this[int index]
        {
            get
            {
                lock (_lineups)
                {
                    TvChannel[] lineup = CurrentLineup();
                    return index >= 0 && index < lineup.Length ? lineup[index] : null;
                }
            }
            set
            {
                lock (_lineups)
                {
                    CurrentLineup()[index] = value;
                }
            }
        }

        /// <summary>
        /// The selected service's channel with this key ("sourceId-channel", as TvAiring.ChannelKey
        /// gives it); null when the line-up has none.
        /// </summary>
        public TvChannel this[string channelKey]
        {
            get
            {
                lock (_lineups)
                {
                    return CurrentLineup().FirstOrDefault(t =>
                        t != null && TvChannel.GetChannelKey(t.SourceId, t.Channel) == channelKey);
                }
            }
        }

        /// <summary>
        /// Selects the service and makes an empty line-up of count places for it, to be filled through
        /// the indexer.
        /// </summary>
        public void Init(int serviceId, int count)
        {
            lock (_lineups)
            {
                _serviceId = serviceId;
                _lineups[serviceId] = new TvChannel[count];
            }
        }

        /// <summary>
        /// Selects a service whose line-up is known, from memory or from the cache.
        /// </summary>
        public void Init(int serviceId)
        {
            lock (_lineups)
            {
                _serviceId = serviceId;
                if (!_lineups.ContainsKey(serviceId))
                {
                    TvChannel[] cached = CacheManager.Instance.Get(GetCacheKey(serviceId)) as TvChannel[];
                    if (cached != null)
                    {
                        _lineups[serviceId] = (TvChannel[])cached.Clone();
                    }
                }
            }
        }

        public bool ContainsService(int serviceId)
        {
            lock (_lineups)
            {
                return _lineups.ContainsKey(serviceId) || CacheManager.Instance.Get(GetCacheKey(serviceId)) != null;
            }
        }

        /// <summary>
        /// A service's line-up without selecting it; empty when the service is not known.
        /// </summary>
        internal List<TvChannel> _internalGetChannels(int serviceId)
        {
            lock (_lineups)
            {
                TvChannel[] lineup;
                if (!_lineups.TryGetValue(serviceId, out lineup))
                {
                    lineup = CacheManager.Instance.Get(GetCacheKey(serviceId)) as TvChannel[] ?? new TvChannel[0];
                }
                return lineup.Where(t => t != null).ToList();
            }
        }

        /// <summary>
        /// Keeps the selected service's line-up in the cache once every place is filled.
        /// </summary>
        public void CacheServiceChannels()
        {
            lock (_lineups)
            {
                TvChannel[] lineup = CurrentLineup();
                if (_serviceId > 0 && lineup.Length > 0 && lineup.All(t => t != null))
                {
                    CacheManager.Instance.Add(GetCacheKey(_serviceId), lineup.Clone(), null);
                    Debug.DebugWriteLine(string.Format("*** ChannelManager: cached {0} channels of service {1}", lineup.Length, _serviceId));
                }
            }
        }

        public void Reset()
        {
            lock (_lineups)
            {
                _lineups.Clear();
                _serviceId = 0;
            }
        }

        private TvChannel[] CurrentLineup()
        {
            TvChannel[] lineup;
            return _lineups.TryGetValue(_serviceId, out lineup) ? lineup : new TvChannel[0];
        }

        private static string GetCacheKey(int serviceId)
        {
            return string.Format(CacheKeyTemplate, serviceId);
        }
    }
}
