/*
 * Keeps a list of airings together with a dictionary of string keys, so each combination of
 * channel, program and start time is stored only once. Both stores are created by the first call
 * to Add or AddRange. Until then, Count is 0, enumeration yields nothing, the indexer returns
 * null, and Contains and Remove return false. AsList and both Sorted overloads return the backing
 * list itself, not a copy.
 */
using System;
using System.Collections.Generic;

namespace FENTETRO.Services.EPG.Model
{
	public class TvAirings : IEnumerable<TvAiring>
	{
		private List<TvAiring> _airings;
		/// <summary>
		/// Only the presence of a key matters here; every stored value is true.
		/// </summary>
		private Dictionary<string, bool> _keys;

		public int Count
		{
			get
			{
				return _airings == null? 0:_airings.Count;
			}
		}

		public TvAiring this[int index]
		{
			get
			{
				// An index out of range returns null instead of throwing.
				if(index >= 0 && index < Count)
				{
					return _airings[index];
				}

				return null;
			}
		}

		private string GetKey(TvAiring airing)
		{
			// The key joins ChannelKey, ProgramId and start ticks, for example "12-5_P1_<ticks>".
			// Two airings that differ only in Duration therefore count as duplicates.
			return string.Format("{0}_{1}_{2}", airing.ChannelKey, airing.ProgramId, airing.AiringTime.Ticks);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
		    return (_airings ?? new List<TvAiring>()).GetEnumerator();
		}

		public bool Add(TvAiring airing)
		{
			bool added = false;
		    if(_airings == null)
		    {
			    _airings = new List<TvAiring>();
                _keys = new Dictionary<string, bool>();
		    }

			var key = GetKey(airing);
		    // When the key is already present, the airing is not stored and Add returns false.
		    if (!_keys.ContainsKey(key))
		    {
			    lock (_airings)
			    {
				    _airings.Add(airing);
			    }
			    lock (_keys)
			    {
				    _keys.Add(key, true);
			    }

			    added = true;
		    }

			return added;
		}

        public void AddRange(List<TvAiring> airings)
        {
            if (_airings == null)
            {
                _airings = new List<TvAiring>();
                _keys = new Dictionary<string, bool>();
            }

            // Each airing goes through Add, so a key already present is skipped and the two
            // stores stay in step.
            foreach (var airing in airings)
            {
                Add(airing);
            }
        }

        /// <summary>
        /// This is null before the first add.
        /// </summary>
        public List<TvAiring> AsList()
        {
            return _airings;
        }

		/// <summary>
		/// Clear empties both stores but keeps the instances, so the next Add reuses them.
		/// </summary>
		public void Clear()
		{
			if (_airings != null)
			{
				_airings.Clear();
				_keys.Clear();
			}
		}

		public bool Contains(TvAiring airing)
		{
            if (_keys == null)
            {
                return false;
            }

			var key = GetKey(airing);
			return _keys.ContainsKey(key);
		}

		public IEnumerator<TvAiring> GetEnumerator()
		{
			return (_airings ?? new List<TvAiring>()).GetEnumerator();
		}

		public bool Remove(TvAiring airing)
		{
            if (_keys == null)
            {
                return false;
            }

			var key = GetKey(airing);
			// The key is dropped first. List.Remove then finds the entry by Equals, which TvAiring
			// does not override, so it matches only the same instance; the return value reports
			// only that list removal.
			_keys.Remove(key);

			return _airings.Remove(airing);
		}

		public List<TvAiring> Sorted() 
		{    
			// Sorts the backing list in place and returns it, so callers holding AsList see the
			// new order too. Before the first add there is no list, and an empty one is returned.
			if (_airings == null) return new List<TvAiring>();
			_airings.Sort();
			return _airings;
		}

		/// <summary>
		/// Like the overload above, this sorts the backing list in place.
		/// </summary>
		public List<TvAiring> Sorted(IComparer<TvAiring> comparer)
		{
			if (_airings == null) return new List<TvAiring>();
			_airings.Sort(comparer);
			return _airings;
		}
	}
}
