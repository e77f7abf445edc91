/*
 * Provides big-endian integer helpers and a parser for a fixed 20-byte product-information block.
 * The readers take a ref index and move it by the bytes they consume, so PRODINFO calls them one
 * after another to walk the block field by field. On a failed read they swallow the exception and
 * return whatever value they had built so far.
 */
using System;
namespace FENTETRO.Services.Protocol.RemoteAPI
{
    public class DataUtils
    {
        public static byte[] GetIntBytes(int val)
        {
            byte[] retBytes = new byte[4];
            int index = 0;
            // This writes the most significant byte first, so 0x01020304 becomes 01 02 03 04.
            for (int j = 3; j >= 0; j--)
            {
                int shiftval = j * 8;
                retBytes[index++] = (byte)((val >> shiftval) & 0xFF);
            }
            return retBytes;
        }
        public static int GetIntValue(byte[] data, ref int index)
        {
            int val = 0;
            if (data != null)
            {
                try
                {
                    // Reads four bytes, most significant first, and advances the index after each
                    // byte. On a short buffer the catch therefore returns a partial value, with
                    // the index moved only by the bytes actually read.
                    for (int j = 3; j >= 0; j--)
                    {
                        int shiftval = j * 8;
                        val |= (data[index] << shiftval);
                        index++;
                    }
                }
                catch (Exception)
                {
                }
            }
            return val;
        }
        public static ushort GetShortValue(byte[] data, ref int index)
        {
            ushort val = 0;
            if (data != null)
            {
                try
                {
                    // Combines two bytes big-endian, so 12 34 gives 0x1234. The index moves only
                    // after both reads succeed, so a short buffer returns 0 with the index
                    // unchanged.
                    val = (ushort)((data[index] << 8) | (data[index + 1]));
                    index += 2;
                }
                catch (Exception)
                {
                }
            }
            return val;
        }
        public static uint GetValue(byte[] data, ref int index, int size)
        {
            uint val = 0;
            try
            {
                // Extends the big-endian read to size bytes. Null data has no check here; the
                // exception it causes is caught and 0 is returned.
                for (int j = (size - 1); j >= 0; j--)
                {
                    int shiftval = j * 8;
                    val |= ((uint)data[index]) << shiftval;
                    index++;
                }
            }
            catch (Exception)
            { }
            return val;
        }
    }

    public class PRODINFO
    {
        public const int SIZE = 20;
        public const int ReseveredSize = 4;
        public ushort Date;
        public byte ExtMemSectorSize;
        public byte ManufacturerLocation;
        public ushort OEMType;
        public ushort ProductID;
        public byte[] Reserved;
        public uint SerialNumber;
        public ushort USBID;
        public ushort VendorID;

        public PRODINFO(byte[] data)
        {
            try
            {
                // Only an array of exactly 20 bytes is parsed. Any other length, or null, leaves
                // every field at its default and Reserved null.
                if (data != null && data.Length == PRODINFO.SIZE)
                {
                    int index = 0;
                    // Field offsets are OEMType 0-1, ProductID 2-3, VendorID 4-5,
                    // ManufacturerLocation 6, SerialNumber 7-10, Date 11-12, USBID 13-14,
                    // ExtMemSectorSize 15 and Reserved 16-19.
                    this.OEMType = DataUtils.GetShortValue(data, ref index);
                    this.ProductID = DataUtils.GetShortValue(data, ref index);
                    this.VendorID = DataUtils.GetShortValue(data, ref index);
                    this.ManufacturerLocation = data[index++];
                    this.SerialNumber = DataUtils.GetValue(data, ref index, 4);
                    this.Date = DataUtils.GetShortValue(data, ref index);
                    this.USBID = DataUtils.GetShortValue(data, ref index);
                    this.ExtMemSectorSize = data[index++];
                    this.Reserved = new byte[PRODINFO.ReseveredSize];

                    Array.Copy(data, index, Reserved, 0, PRODINFO.ReseveredSize);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
