/*
 * Pairs a subdevice name with its device type string, both set by the constructor.
 */
using System;

namespace FENTETRO.NevoCommon.DataType
{
    public class SubDeviceType
    {
        public string DeviceType = String.Empty;
        public string Name = String.Empty;

        public SubDeviceType(string name, string deviceType) 
        {
            Name = name;
            DeviceType = deviceType;
        }
    }
}
