/*
 * App-wide settings object kept in the object store, whose property setters raise ConfigChanged
 * with a Modify change whenever a value actually changes. Each setter compares the old and new
 * value, stores the new one, and calls Notify. Notify fires only once the object is in the store
 * and has a subscriber.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using FENTETRO.Nevo.ObjectStore;

namespace FENTETRO.Nevo.Config
{
    [XmlRoot("ConfigSettings")]
    public class ConfigSettings : NevoBase
    {
        public event ConfigDelegate ConfigChanged;
        public delegate void ConfigDelegate(Configuration.ChangeType change);

        [XmlArray("FoundBlasters")]
        public List<Blaster> FoundBlasters
        {
            get
            {
                  return _FoundBlasters;
            }

            set
            {
                // Reference comparison: assigning a different list object with identical contents
                // still counts as a change, while mutating the current list does not.
                bool Changed = (_FoundBlasters != value);
                _FoundBlasters = value;
                if (Changed)
                    Notify();
            }
        }

        [XmlElement("IsFirstTimeAppStart")]
        public bool IsFirstTimeAppStart
        {
            get
            {
                return _IsFirstTimeAppStart;
            }
            set
            {
                bool Changed = (_IsFirstTimeAppStart != value);
                _IsFirstTimeAppStart = value;
                if (Changed)
                    Notify();
            }
        }

        [XmlAttribute("Region")]
        public Regions Region
        {
            get
            {
                return _Region;

            }
            set
            {
                bool Changed = (_Region != value);
                _Region = value;
                if (Changed)
                    Notify();
            }
        }

        [XmlElement("UserEmail")]
        public string UserEmail
        {
            get
            {
                // Null and empty both read back as an empty string, though the setter still
                // compares against the raw stored value.
                if (!String.IsNullOrEmpty(_UserEmail))
                    return _UserEmail;
                else
                    return string.Empty;
            }
            set
            {
                bool Changed = (_UserEmail != value);
                _UserEmail = value;
                if (Changed)
                    Notify();
            }
        }

        private List<Blaster> _FoundBlasters;
        private Regions _Region;
        private string _UserEmail;
        /// <summary>
        /// Defaults to true, so a fresh settings object reports a first start.
        /// </summary>
        private bool _IsFirstTimeAppStart = true;

        private void Notify()
        {
            // Changes made before the object is in the store raise no event.
            if (InStore() && ConfigChanged != null)
                ConfigChanged.Invoke(Configuration.ChangeType.Modify);
        }
    }
}
