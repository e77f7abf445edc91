/*
 * Stores a downloaded IR code binary for one blaster variant and codeset, with a sorted list of
 * supported key numbers and per-key usage counters. KeyMap is sorted on assignment so IsKeyValid
 * can binary-search it. IncrementKeyCount allocates Counts on first use from the variant's maximum
 * key id. A MODIFIED notice tells MasterControl to drop its cached codeset.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using FENTETRO.Nevo.ObjectStore;

namespace FENTETRO.Nevo.Config
{
    [XmlRoot("BlasterBinary")]
    public class BlasterBinary : NevoBase
    {
        private int[] _KeyMap;

        public BlasterBinary():base()
        {
        }

        [XmlElement("Binary")]
        public byte[] Binary
        {
            get;
            set;
        }

        [XmlElement("Blaster")]
        public string Blaster
        {
            get;
            set;
        }

        [XmlElement("BlasterVersion")]
        public string BlasterVersion
        {
            get;
            set;
        }

        [XmlElement("Codeset")]
        public string Codeset
        {
            get;
            set;
        }

        [XmlArray("Counts")]
        public ushort[] Counts
        {
            get;
            set;
        }

        [XmlElement("Date")]
        public DateTime Date
        {
            get;
            set;
        }

        [XmlElement("DeviceType")]
        public string DeviceType
        {
            get;
            set;
        }

        [XmlArray("KeyMap")]
        public int[] KeyMap
        {
            get
            {
                return _KeyMap;
            }
            set
            {
                _KeyMap = value;
                // Array.Sort works in place, so the caller's array is reordered too; a null map is
                // kept as null.
                if (value != null)
                    Array.Sort<int>(_KeyMap); // Sorted KeyMap makes IsKeyValid very fast
            }
        }

        [XmlElement("Variant")]
        public BlasterVariant Variant
        {
            get;
            set;
        }

        public void IncrementKeyCount(int KeyNumber)
        {
            if (Counts == null)
            {
                // Sized Max + 1 so that key ids 0 through Max are valid indexes; e.g. Max 75 gives
                // 76 counters.
                int Max = MasterControl.Instance.GetMaxKeyId(Variant);
                Counts = new ushort[Max + 1];
                Array.Clear(Counts, 0, Counts.Length);
            }

            if (KeyNumber >= Counts.Length)
            {
                throw new Exception("Key # Exceeds Maximum");
            }

            // When a counter is full, the counters from index 1 up are halved before the
            // increment, which keeps their relative sizes.
            if (Counts[KeyNumber] == ushort.MaxValue)
            {
                for (int i = 1; i < Counts.Length; i++)
                    Counts[i] = (ushort)(Counts[i] >> 1);
            }
            Counts[KeyNumber]++;
        }

        public bool IsKeyValid(int keycode)
        {
            // With no key map, every key code is accepted.
            if (_KeyMap == null)
                return true;
            return (Array.BinarySearch<int>(_KeyMap, keycode) >= 0);
        }

        public override bool Notify(NotifyParams p)
        {
            NotifyEvent ne= p.Event;

            switch (ne)
            {
                case NotifyEvent.MODIFIED:
                    // A changed binary invalidates the cached codeset for this variant and codeset
                    // name.
                    MasterControl.Instance.InvalidateCodeset(Variant, Codeset);
                    break;
                default:
                    break;
            }
            return true;
        }
    }
}
