/*
 * Holds a named category of subdevice types that share one device type string. SetItems builds the
 * entries and keeps the list sorted by name.
 */
using System;
using System.Collections.Generic;

namespace FENTETRO.NevoCommon.DataType
{
    public class SubDeviceCategory
    {
        public string DeviceType = String.Empty;
        public string Name = String.Empty;
        public List<SubDeviceType> SubDevices = new List<SubDeviceType>();

        public SubDeviceCategory(string name, string deviceType)
        {
            Name = name;
            DeviceType = deviceType;
        }

        /// <summary>
        /// Null entries sort before non-null ones. Two names are ordered with the culture-sensitive
        /// String.Compare, so the order can depend on the current culture.
        /// </summary>
        static int CompareSubdeviceType(SubDeviceType x, SubDeviceType y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (y == null)
                {
                    return 1;
                }
                else
                {
                    return String.Compare(x.Name, y.Name);
                }
            }
        }

        /// <summary>
        /// Adds one entry per name, each tagged with this category's DeviceType, then re-sorts the
        /// whole list. Repeated calls merge and keep duplicate names; a null array changes nothing.
        /// </summary>
        public void SetItems(string[] subDeviceTypes)
        {
            if (subDeviceTypes != null)
            {
                foreach (string name in subDeviceTypes)
                    SubDevices.Add(new SubDeviceType(name, DeviceType));

                SubDevices.Sort(CompareSubdeviceType);
            }
        }
    }
}
