/*
 * Holds a named device brand with a string-to-integer index map; the constructor sets only the
 * name, and callers fill the map.
 */
using System;
using System.Collections.Generic;

namespace FENTETRO.NevoCommon.DataType
{
    public class DeviceBrand
    {
        public Dictionary<string, int> BrandIndexMap = new Dictionary<string, int>();
        public string Name = String.Empty;
        
        public DeviceBrand(string name)
        {
            Name = name;
        }
    }
}
