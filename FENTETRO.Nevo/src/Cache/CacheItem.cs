/*
 * Serializable holder pairing a cached object with an optional expiry time.
 */
using System;
using System.Xml.Serialization;

namespace FENTETRO.Nevo.Cache
{
    [Serializable()]
    public class CacheItem
    {
        public System.Nullable<System.DateTime> Expires;
        public object Item;

    }
}
