using System;

namespace FENTETRO.Services.Blaster
{
    /// <summary>
    /// The Portal blaster as the app sees it: the battery states the companion service reports for
    /// it, and the frame check sequence of the firmware image sent to it over OTA.
    /// </summary>
    public static class PortalBlaster
    {
        /// <summary>
        /// Battery state as the service sends it, one int on the wire (GetBatteryStatus and the
        /// battery callback cast the int to this enum).
        /// </summary>
        public enum BatteryStatus : int
        {
            Unknown = 0,
            Low = 1,
            Critical = 2
        }

        private const ushort FCS16Init = 0xFFFF;
        private const ushort FCS16Polynomial = 0x8408;

        /// <summary>
        /// 16-bit frame check sequence (CRC-CCITT, reflected, start value 0xFFFF, ones' complement
        /// at the end) over length bytes of data from offset.
        /// </summary>
        public static ushort CalculateFCS16(byte[] data, int offset, uint length)
        {
            ushort fcs = FCS16Init;
            if (data != null)
            {
                long end = Math.Min((long)offset + length, data.Length);
                for (long i = offset; i < end; i++)
                {
                    fcs ^= data[i];
                    for (int bit = 0; bit < 8; bit++)
                    {
                        fcs = (fcs & 1) != 0 ? (ushort)((fcs >> 1) ^ FCS16Polynomial) : (ushort)(fcs >> 1);
                    }
                }
            }
            return (ushort)~fcs;
        }
    }
}
