/*
 * Holds one device type as an index, a letter string and a display name, all set once by the
 * constructor.
 */
using System;

namespace FENTETRO.NevoCommon.DataType
{
    public class NevoDeviceType
    {
        public string DeviceLetter = String.Empty;
        public string DeviceName = String.Empty;
        public int Index = 0;

        public NevoDeviceType(int index, string letter, string name)
        {
            Index = index;
            DeviceLetter = letter;
            DeviceName = name;
        }
    }
}
