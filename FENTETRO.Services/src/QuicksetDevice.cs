using System;
using System.Linq;
using Android.OS;
using FENTETRO.Services.Protocol.RemoteAPI;

namespace FENTETRO.Services
{
    /// <summary>
    /// A device as the companion Quickset and setup services keep it. It travels in a parcel as:
    /// int Id, string Tag (the codeset, e.g. "T0123"), string Name, string Brand, string
    /// DeviceTypeName, int array Functions (count, -1 for null, then the key ids). The constructor
    /// from a Parcel and WriteToParcel read and write exactly this order.
    /// </summary>
    public class QuicksetDevice
    {
        public QuicksetDevice()
        {
            Id = -1;
        }

        /// <summary>
        /// Reads one device from the parcel's current position, as the service wrote it.
        /// </summary>
        public QuicksetDevice(Parcel source)
        {
            Id = source.ReadInt();
            Tag = source.ReadString();
            Name = source.ReadString();
            Brand = source.ReadString();
            DeviceTypeName = source.ReadString();
            Functions = source.CreateIntArray();
        }

        /// <summary>
        /// A device from a blaster's mode setup record: the codeset comes from the record's device
        /// type and id, the brand from its brand label. The record has no id in the service, so Id
        /// stays -1.
        /// </summary>
        public QuicksetDevice(REC_MODE_SETUP record)
            : this()
        {
            if (record != null)
            {
                Tag = DeviceTypeHelper.GetCodeset(record.DeviceCode.DeviceType, record.DeviceCode.ID);
                if (!string.IsNullOrEmpty(Tag))
                {
                    DeviceTypeName = DeviceTypeHelper.GetDeviceTypeName(Tag.Substring(0, 1));
                }
                if (record.Brand != null && record.Brand.String != null)
                {
                    Brand = new string(record.Brand.String.Select(b => (char)b).ToArray());
                }
                Name = DeviceTypeName;
            }
        }

        public int Id { get; private set; }

        public string Tag { get; set; }

        public string Name { get; set; }

        public string Brand { get; set; }

        public string DeviceTypeName { get; set; }

        public int[] Functions { get; set; }

        /// <summary>
        /// Same device in the Quickset sense: same type, brand and codeset. Id, name and key map
        /// are not compared, so a renamed device still matches.
        /// </summary>
        public bool Compare(QuicksetDevice other)
        {
            return other != null &&
                   string.Equals(DeviceTypeName, other.DeviceTypeName) &&
                   string.Equals(Brand, other.Brand) &&
                   string.Equals(Tag, other.Tag);
        }

        /// <summary>
        /// Writes the device in the order the Parcel constructor reads it.
        /// </summary>
        public void WriteToParcel(Parcel dest)
        {
            dest.WriteInt(Id);
            dest.WriteString(Tag);
            dest.WriteString(Name);
            dest.WriteString(Brand);
            dest.WriteString(DeviceTypeName);
            dest.WriteIntArray(Functions);
        }

        public override string ToString()
        {
            return string.Format("{0} {1} {2} ({3})", Id, Tag, Brand, Name);
        }
    }
}
