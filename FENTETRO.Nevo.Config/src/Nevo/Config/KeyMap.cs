/*
 * Serializable key map for one blaster variant, holding its keys, mode groups and outron
 * descriptors, with a lookup that finds the descriptor for a given mode and outron.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace FENTETRO.Nevo.Config
{
    [XmlRoot("KeyMap")]
    public class KeyMap : Serializer<KeyMap>
    {
        public KeyMap()
        {
            // Lists start empty so a new map can be filled without null checks.
            Keys = new List<BlasterKey>();
            ModeGroups = new List<string>();
            OutronDescriptors = new List<OutronDescriptor>();
        }

        [XmlElement("Blaster")]
        public BlasterVariant Blaster
        {
            get;
            set;
        }

        [XmlArray("Keys")]
        public List<BlasterKey> Keys
        {
            get;
            set;
        }

        [XmlArray("ModeGroups")]
        public List<string> ModeGroups
        {
            get;
            set;
        }

        [XmlArray("Descriptors")]
        public List<OutronDescriptor> OutronDescriptors
        {
            get;
            set;
        }

        #region Command Configuration

        /// <summary>
        /// Gets the first OutronDescriptor that matches both Mode and Outron
        /// </summary>
        /// <param name="Mode">Mode as a case-insensitive string</param>
        /// <param name="Outron">Outron as a case-insensitive string</param>
        public OutronDescriptor GetOutronDescriptor(string Mode, string Outron)
        {
            if (OutronDescriptors == null || OutronDescriptors.Count == 0)
                return null;


            // Only the inputs are upper-cased, so descriptors must already hold upper-case text to
            // match.
            string UpOutron = Outron.ToUpper();
            string UpMode = Mode.ToUpper();
            // Outron must match exactly, while Mode only has to appear inside the descriptor's
            // Mode string; e.g. Mode "b" becomes "B" and matches a descriptor Mode "AB". Entries
            // with null fields are skipped, and the first match in list order wins.
            return OutronDescriptors.Where<OutronDescriptor>(s => s != null && s.Mode != null && 
                s.Outron != null && String.Compare(s.Outron, UpOutron) == 0 &&
                s.Mode.Contains(UpMode)).FirstOrDefault();
        }

        #endregion

    }
}
