using System.Collections.Generic;
using System.Xml.Serialization;

namespace FENTETRO.Nevo.Config
{
    [XmlRoot("SimpleIPMap")]
    public class SimpleIPMap : Serializer<SimpleIPMap>
    {
        /// <summary>
        /// Built lazily from Map on first lookup.
        /// </summary>
        private Dictionary<string, string> dict;

        public SimpleIPMap()
        {
        }


         private void _check_dictionary()
        {
            // Runs once; afterwards dict is set.
            if (dict != null || Map == null) return;

            this.dict = new Dictionary<string,string>();
            foreach (var pair in Map)
            {
                // Each pair is [outron, command]; a duplicate outron throws and a short pair
                // throws.
                dict.Add(pair[0],pair[1]);
            }
        }

        /// <summary>
        /// Given an outron, return the command to send to the IP device.
        /// </summary>
        /// <param name="outron"></param>
        /// <returns></returns>
        public string LookUp(string outron)
        {
            _check_dictionary();
            string value = null;
            // Lookup is case-sensitive, unlike the Boxee maps; a null outron throws.
            if (dict == null || !dict.TryGetValue(outron, out value)) return null;

            return value;
        }


        [XmlElement("DeviceType")]
        public IPDeviceType DeviceType { get; set; }

        [XmlArray("Map")]
        public string[][] Map { get; set; }
    }
}
