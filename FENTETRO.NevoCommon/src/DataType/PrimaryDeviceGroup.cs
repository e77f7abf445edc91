/*
 * Holds a named top-level group of subdevice categories. AddCategory appends in call order,
 * without checking for null or duplicates.
 */
using System;
using System.Collections.Generic;

namespace FENTETRO.NevoCommon.DataType
{
    public class PrimaryDeviceGroup
    {
        public List<SubDeviceCategory> Categories = new List<SubDeviceCategory>();
        public string Name = String.Empty;
        

        public PrimaryDeviceGroup(string name)
        {
            Name = name;
        }

        public void AddCategory(SubDeviceCategory category)
        {
            Categories.Add(category);
        }
    }
}
