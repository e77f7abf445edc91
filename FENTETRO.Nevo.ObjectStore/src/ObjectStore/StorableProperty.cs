/*
 * Defines an attribute holding an ID, an XML name, a default value and a collection flag; its
 * constructor just stores the four arguments.
 */
using System;

namespace ObjectStore
{
    public class StorableProperty : Attribute
    {
        public object Default;
        public int ID;
        public bool list = false; // indictes a collection
        public string XmlName;

        public StorableProperty(int ID, string XmlName, object Default, bool list)
        {
            this.XmlName = XmlName;
            this.Default = Default;
            this.list = list;
            this.ID = ID;
        }
    }
}
