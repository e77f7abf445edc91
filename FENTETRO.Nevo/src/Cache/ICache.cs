/*
 * Contract for a string-keyed object cache with optional expiry, removal by key or by RemoveLike,
 * and full reset.
 */
using System;

namespace FENTETRO.Nevo.Cache {
    public interface ICache {
        object this[string key] { get; }

        bool Add(string key, object value, DateTime? expires);

        object Get(string key);

        void Remove(string key);

        void RemoveLike(string key);

        void Reset();
    }
}
