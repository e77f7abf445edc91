using System;
using System.Collections;
using System.Linq;

namespace FENTETRO.Collections
{
    /// <summary>
    /// Thin string-typed wrapper over KeyAndValueList; header lookups are case-insensitive and keep
    /// insertion order.
    /// </summary>
    public class HeadersAndValues
    {
        KeyAndValueList _headers = null;

        /// <summary>
        /// Regular constructor that creates a not thread safe HeadersAndValues collection.
        /// </summary>
        public HeadersAndValues()
        {
            _headers = new KeyAndValueList();
        }


        /// <summary>
        /// Constructor with flag that decides if the collection should be thread safe.
        /// </summary>
        /// <param name="doThreadSafe">true if the collection has to be thread safe, false otherwise</param>
        public HeadersAndValues(bool doThreadSafe)
        {
            // With doThreadSafe true every access goes through a synchronized list sharing one
            // SyncRoot.
            _headers = new KeyAndValueList(doThreadSafe);
        }

        /// <summary>
        /// shows the capacity of the collection
        /// </summary>
        public int Capacity
        {
            get
            {
                return _headers.Capacity;
            }
            set
            {
                _headers.Capacity = value;
            }
        }

        /// <summary>
        /// Shows how many items are currently in the collection
        /// </summary>
        public int Count
        {
            get
            {
                return _headers.Count;
            }
        }
        /// <summary>
        /// If the collection was constructed with the doThreadSafe flag set then this flag will return true, false otherwise.
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                return _headers.IsSynchronized;
            }
        }

        /// <summary>
        /// The synchronization object (lock) used by the collection.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return _headers.SyncRoot;
            }
        }

        /// <summary>
        /// The index operator, specify  a header string as the index, the value associated with the header will be returned.
        /// </summary>
        public string this[string index]
        {
            get
            {
                // Returns null when the header is absent, since the inner list returns null for a
                // missing key.
                return (string)_headers[index];
            }
            set
            {
                // Setting an unknown header appends a new entry rather than failing, so the setter
                // doubles as add.
                _headers[index] = value;
            }
        }

        /// <summary>
        /// The index operator, specify the zero based index to the header, the value associated with the header will be returned
        /// </summary>
        public string this[int index]
        {
            get
            {
                return (string)_headers[index];
            }
            set
            {
                _headers[index] = value;
            }
        }

        /// <summary>
        /// Searches the collection for the specified key and returns the index of where that header is stored.
        /// This is an O(n) operation.
        /// </summary>
        /// <param name="key">The header to search for</param>
        /// <returns>The index to the position where the header was found in the collection.  A -1 is returned if 
        /// the header is not found.</returns> 
        private int FindByKey(string key)
        {
            return _headers.FindByKey(key);
        }

        /// <summary>
        /// Removes all elements from the collection.
        /// Count is set to zero.
        /// </summary>
        public void Clear()
        {
            _headers.Clear();
        }

        /// <summary>
        /// Gets all headers and values contained in your collection.
        /// </summary>
        /// <param name="headers"> The headers contained in the collection (this HeadersAndValues)</param>
        /// <param name="values"> The values contained in the collection (this HeadersAndValues)</param>
        /// <returns>The number of items allocated in the headers and the values arrays.</returns>
        public int GetAllHeadersAndValues(out string[] headers, out string[] values)
        {
            object [] vals;
            
            // The inner call leaves both arrays null when the list is empty, so numItems is 0 and
            // values stays null too.
            int numItems = _headers.GetAllKeysAndValues(out headers, out vals);
            if( vals != null )
            {
                values = new string[numItems];
                
                for( int index = 0; index < numItems; index++ )
                {
                    // The cast throws if a non-string value was stored through the inner list
                    // directly.
                    values[index] = (string)vals[index];
                }
            }
            else
            {
                values = null;
            }

            return numItems;
        }
       
        /// <summary>
        /// Gets you the string header for the index specified
        /// </summary>
        /// <param name="index"> The index where the header is stored in the collection (zero based)</param>
        /// <returns>The header at the specified index.</returns>
        public string GetHeaderByIndex(int index)
        {
            return _headers.GetKeyByIndex(index);
        }

        /// <summary>
        /// Takes a header and tells you if the header exists in the collection.
        /// This is an O(n) operation.
        /// </summary>
        /// <param name="theHeader">The header to search for</param>
        /// <returns>true if the header does exist, false otherise</returns>
        public bool HeaderExists(string theHeader)
        {
            bool bRetVal = false;

            // A null header is reported as absent without searching.
            if (theHeader != null)
            {
                if (FindByKey(theHeader) != -1)
                {
                    bRetVal = true;
                }
            }

            return bRetVal;
        }
    }

    /// <summary>
    /// Ordered list of DictionaryEntry pairs with case-insensitive string keys; every lookup is a
    /// linear scan.
    /// </summary>
    public class KeyAndValueList
    {
        const string DEBUG_PREFIX = "EX: [KeyAndValueList] ";
        /// <summary>
        /// _baseItems is the raw list; _theItems is either the same list or a synchronized wrapper
        /// around it, and all access goes through _theItems.
        /// </summary>
        ArrayList _baseItems = null;
        ArrayList _theItems = null;


        /// <summary>
        /// Regular constructor.  Results in a not thread safe KeyAndValuesList collection.
        /// </summary>
        public KeyAndValueList()
        {
            _baseItems = new ArrayList();
            _theItems = _baseItems;
        }

        /// <summary>
        /// Constructor that determines if the collection is thread safe.
        /// </summary>
        /// <param name="doThreadSafe">true if the collection is thread safe, false if it is not.</param>
        public KeyAndValueList(bool doThreadSafe)
        {
            _baseItems = new ArrayList();

            if (doThreadSafe == true)
            {
                _theItems = ArrayList.Synchronized(_baseItems);
            }
            else
            {
                _theItems = _baseItems;
            }
        }

        /// <summary>
        /// shows the capacity of the collection
        /// </summary>
        public int Capacity
        {
            get
            {
                return _theItems.Capacity;
            }
            set
            {
                try
                {
                    // Setting Capacity below Count throws; the exception is logged and the old
                    // capacity kept.
                    _theItems.Capacity = value;
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine(DEBUG_PREFIX + "Count caught exception: " + e);
                }
            }
        }

        /// <summary>
        /// Shows how many items are currently in the collection
        /// </summary>
        public int Count
        {
            get
            {
                return _theItems.Count;
            }
        }

        /// <summary>
        /// If the collection was constructed with the doThreadSafe flag set then this flag will return true, false otherwise.
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                return _theItems.IsSynchronized;
            }
        }

        /// <summary>
        /// The synchronization object (lock) used by the collection.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return _theItems.SyncRoot;
            }
        }
        /// <summary>
        /// The index operator, specify a key as the index, the value associated with the key will be returned.
        /// Means, create your key (a header), and you will get the value associated with the key back.
        /// </summary>
        public object this[string index]
        {
            get
            {
                object retVal = null;

                // The lock is taken here and FindByKey takes it again; Monitor is reentrant, so
                // the nested Enter does not deadlock.
                if (IsSynchronized == true)
                {
                    System.Threading.Monitor.Enter(_theItems.SyncRoot);

                }
                int pos = FindByKey(index);
                if (pos != -1)
                {
                    try
                    {
                        retVal = ((DictionaryEntry)_theItems[pos]).Value;

                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Debug.WriteLine(DEBUG_PREFIX + "this[index] get caught exception: " + e);
                    }
                }
                // Exit is not in a finally block, so an exception escaping between Enter and Exit
                // would leave the lock held.
                if (IsSynchronized == true)
                {
                    System.Threading.Monitor.Exit(_theItems.SyncRoot);
                }
                return retVal;
            }
            set
            {
                if (IsSynchronized == true)
                {
                    System.Threading.Monitor.Enter(_theItems.SyncRoot);

                }

                int pos = FindByKey(index);
                if (pos != -1)
                {
                    try
                    {
                        // DictionaryEntry is a struct, so the changed copy has to be written back
                        // into the list.
                        DictionaryEntry de = (DictionaryEntry)_theItems[pos];
                        de.Value = value;
                        _theItems[pos] = de;
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Debug.WriteLine(DEBUG_PREFIX + "this[index] set caught exception: " + e);
                    }
                }
                else
                {
                    //add it
                    DictionaryEntry de1 = new DictionaryEntry(index, value);
                    // A missing key appends at the end, so keys stay unique only as long as all
                    // inserts go through this setter.
                    _theItems.Add(de1);
                }

                if (IsSynchronized == true)
                {
                    System.Threading.Monitor.Exit(_theItems.SyncRoot);
                }
            }
        }

        /// <summary>
        /// The index operator, specify the zero based index to a key, the value associated with the key corresponding to the index will be returned
        /// </summary>
        public object this[int index]
        {
            get
            {
                // Out-of-range indexes yield null instead of throwing; this getter takes no lock,
                // unlike the others.
                object retVal = null;
                try
                {
                    if (index >= 0 && index < _theItems.Count)
                    {
                        try
                        {
                            retVal = ((DictionaryEntry)_theItems[index]).Value;

                        }
                        catch (Exception e)
                        {
                            System.Diagnostics.Debug.WriteLine(DEBUG_PREFIX + "[int index] get caught exception: " + e);
                        }

                    }
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine(DEBUG_PREFIX + "get caught some other exception: " + e);
                }
                return retVal;
            }
            set
            {
                if (IsSynchronized == true)
                {
                    System.Threading.Monitor.Enter(_theItems.SyncRoot);
                }
                try
                {
                    // An out-of-range index is ignored silently; this setter never adds entries.
                    if (index >= 0 && index < _theItems.Count)
                    {
                        DictionaryEntry de = (DictionaryEntry)_theItems[index];
                        de.Value = value;
                        _theItems[index] = de;
                    }
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine(DEBUG_PREFIX + "[int index] set caught exception: " + e);
                }
                if (IsSynchronized == true)
                {
                    System.Threading.Monitor.Exit(_theItems.SyncRoot);
                }
            }
        }

        /// <summary>
        /// Removes all elements from the collection.
        /// Count is set to zero.
        /// </summary>
        public void Clear()
        {
            // Clear takes no explicit lock; with a synchronized wrapper the wrapper's own locking
            // applies.
            if (_theItems != null)
            {
                _theItems.Clear();
            }
        }

        /// <summary>
        /// Takes a key and tells you if the key exists in the collection.
        /// This is an O(n) operation.
        /// </summary>
        /// <param name="key">The key to search for</param>
        /// <returns>true if the key does exist, false otherise</returns>
        public bool ContainsKey(string key)
        {
            if (FindByKey(key) != -1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Searches the collection for the specified key and returns the index of where that key is stored.
        /// This is an O(n) operation.
        /// </summary>
        /// <param name="theKey">The key to search for</param>
        /// <returns>The index to the position where the key was found in the collection.  A -1 is returned if 
        /// the key is not found.</returns> 
        public int FindByKey(string theKey)
        {
            int pos = -1;

            if (IsSynchronized == true)
            {
                System.Threading.Monitor.Enter(_theItems.SyncRoot);
            }

            // A null key always returns -1 without scanning.
            if (theKey != null)
            {
                try
                {
                    for (int index = 0; index < _theItems.Count; index++)
                    {

                        DictionaryEntry de = (DictionaryEntry)_theItems[index];
                        // The true argument makes the match case-insensitive, so "Host" and "HOST"
                        // name the same entry.
                        if (String.Compare((string)de.Key, theKey, true) == 0)
                        {
                            pos = index;
                            break;
                        }

                    }
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine(DEBUG_PREFIX + "FindByKey caught exception: " + e);
                }
            }

            if (IsSynchronized == true)
            {
                System.Threading.Monitor.Exit(_theItems.SyncRoot);
            }
            return pos;
        }

        /// <summary>
        /// Gets all headers and values contained in list.
        /// </summary>
        /// <param name="headers"> The keys contained in the collection (this KeyAndValueList)</param>
        /// <param name="values"> The values contained in the collection (this KeyAndValueList)</param>
        /// <returns>The number of items allocated in the keys and the values arrays.</returns>
        public int GetAllKeysAndValues(out string[] headers, out object[] values)
        {
            int numItems = 0;

            // Both arrays stay null on an empty list; callers must check the returned count before
            // using them.
            headers = null;
            values = null;

            if (IsSynchronized == true)
            {
                System.Threading.Monitor.Enter(_theItems.SyncRoot);
            }
            numItems = _theItems.Count;
            if (numItems > 0)
            {
                headers = new string[numItems];
                values = new object[numItems];

                try
                {
                    for (int index = 0; index < numItems; index++)
                    {
                        DictionaryEntry de = (DictionaryEntry)_theItems[index];
                        headers[index] = (string)de.Key;
                        values[index] = de.Value;
                    }
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine(DEBUG_PREFIX + "GetAllKeysAndValues caught exception: " + e);
                }
            }
            if (IsSynchronized == true)
            {
                System.Threading.Monitor.Exit(_theItems.SyncRoot);
            }

            return numItems;
        }

        /// <summary>
        /// Gets you the string key for the index specified
        /// </summary>
        /// <param name="index"> The index where the key is stored in the collection (zero based)</param>
        /// <returns>The key at the specified index.</returns>
        public string GetKeyByIndex(int index)
        {
            string key = null;

            if (index >= 0 && index < _theItems.Count)
            {
                try
                {
                    key = (string)((DictionaryEntry)_theItems[index]).Key;
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine(DEBUG_PREFIX + "GetKeyByIndex caught exception: " + e);
                }
            }
            return key;
        }

        /// <summary>
        /// Removes the key/value at the specified index position from the collection and returns a reference to the 
        /// removed value.
        /// Note:  If you try to remove a key/value pair at an invalid index, no exception will be thrown.
        /// </summary>
        /// <param name="index">the index where the key should be found, specified by a zero based index</param>
        /// <returns>the value associated with the key that is being removed</returns>
        public object RemoveByIndex(int index)
        {
            if (IsSynchronized == true)
            {
                System.Threading.Monitor.Enter(_theItems.SyncRoot);
            }

            // A stored null value reads the same as an out-of-range index, so an entry whose value
            // is null is never removed here.
            object theValue = this[index];
            if (theValue != null)
            {
                _theItems.RemoveAt(index);
            }

            if (IsSynchronized == true)
            {
                System.Threading.Monitor.Exit(_theItems.SyncRoot);
            }
            return theValue;
        }


        /// <summary>
        /// Removes a specific key/value pair from the collection, you specify the key.
        /// Note:  If you try to remove a key/value pair using a key that does not exist, no exception will be thrown
        /// </summary>
        /// <param name="key">the key of the key/value pair to be removed</param>
        /// <returns>the value associated with the key that is being removed</returns>
        public object RemoveByKey(string key)
        {
            object theValue = null;

            if (IsSynchronized == true)
            {
                System.Threading.Monitor.Enter(_theItems.SyncRoot);
            }

            int index = FindByKey(key);

            if (index != -1)
            {
                // Unlike RemoveByIndex, this removes the entry even when its value is null.
                theValue = this[index];
                _theItems.RemoveAt(index);
            }

            if (IsSynchronized == true)
            {
                System.Threading.Monitor.Exit(_theItems.SyncRoot);
            }
            return theValue;
        }
    }
}
