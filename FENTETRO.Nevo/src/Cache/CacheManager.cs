using System;
using System.Collections.Generic;
using System.Linq;

namespace FENTETRO.Nevo.Cache
{
    /// <summary>
    /// The app's cache (ICache): items kept in memory by key until they expire, are removed or the
    /// cache is reset. An item whose expiry time has passed reads as absent and is dropped.
    /// </summary>
    public class CacheManager : ICache
    {
        private static readonly CacheManager _instance = new CacheManager();

        private readonly Dictionary<string, CacheItem> _items = new Dictionary<string, CacheItem>();

        public static CacheManager Instance
        {
            get { return _instance; }
        }

        public object this[string key]
        {
            get { return Get(key); }
        }

        /// <summary>
        /// Stores the value under the key, replacing what was there; expires null keeps it until it is
        /// removed. A null key or value is not stored.
        /// </summary>
        public bool Add(string key, object value, DateTime? expires)
        {
            if (key == null || value == null)
            {
                return false;
            }

            lock (_items)
            {
                _items[key] = new CacheItem {Item = value, Expires = expires};
            }
            return true;
        }

        public object Get(string key)
        {
            if (key == null)
            {
                return null;
            }

            lock (_items)
            {
                CacheItem item;
                if (!_items.TryGetValue(key, out item))
                {
                    return null;
                }
                if (item.Expires.HasValue && item.Expires.Value <= DateTime.Now)
                {
                    _items.Remove(key);
                    return null;
                }
                return item.Item;
            }
        }

        public void Remove(string key)
        {
            if (key == null)
            {
                return;
            }

            lock (_items)
            {
                _items.Remove(key);
            }
        }

        /// <summary>
        /// Removes every entry whose key begins with the given key, e.g. "airings_889053" removes the
        /// cached blocks of that service.
        /// </summary>
        public void RemoveLike(string key)
        {
            if (key == null)
            {
                return;
            }

            lock (_items)
            {
                foreach (string k in _items.Keys.Where(t => t.StartsWith(key, StringComparison.Ordinal)).ToList())
                {
                    _items.Remove(k);
                }
            }
        }

        public void Reset()
        {
            lock (_items)
            {
                _items.Clear();
            }
        }
    }
}
