/*
 * Converts two small remote-protocol records to and from byte arrays: a fixed three-byte device
 * record (a type byte plus a big-endian 16-bit ID) and a key macro prefixed by its own length
 * byte. Load reads through a ref index and moves it past what it consumed, so several records can
 * be read in sequence from one buffer. GetBytes writes the same layout back out, and its output
 * length matches Size.
 */
using System;
namespace FENTETRO.Services.Protocol.RemoteAPI
{
    /// <summary>
    /// Device abstraction
    /// </summary>
    public struct DEVICE : IRAPIDataStructure
    {
        /// <summary>
        /// Device data size
        /// </summary>
        public const int DeviceSize = 3;
        /// <summary>
        /// Gets Type of device
        /// </summary>
        public byte DeviceType;
        /// <summary>
        /// Gets ID of device
        /// </summary>
        public ushort ID;

        /// <summary>
        /// Create instance of this structure
        /// </summary>
        /// <param name="deviceType">Device Type</param>
        /// <param name="id">ID</param>
        public DEVICE(byte deviceType, ushort id)
        {
            this.DeviceType = deviceType;
            this.ID = id;
        }

        /// <summary>
        /// Gets size of this structure
        /// </summary>
        public int Size
        {
            get { return DeviceSize; }
        }
        public byte[] GetBytes()
        {
            // The layout is big-endian: the type byte, then the ID's high byte, then its low byte.
            // Type 0x02 with ID 0x1234 gives 02 12 34.
            byte[] data = new byte[3];
            int index = 0;
            data[index++] = DeviceType;
            data[index++] = (byte)((this.ID & 0xFF00) >> 8);
            data[index] = (byte)((this.ID) & 0xFF);
            return data;
        }
        /// <summary>
        /// load function to init the data from byte data.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool Load(byte[] data, ref int index)
        {
            bool ret = false;
            // All three bytes must remain before anything is read. A false return therefore leaves
            // both fields and the index untouched, and null data also returns false.
            if (data != null && (data.Length - index) >= DeviceSize)
            {
                DeviceType = data[index++];
                ID = DataUtils.GetShortValue(data, ref index);
                ret = true;
            }
            return ret;
        }


    }
    public class KeyMacro : IRAPIDataStructure
    {
        public byte[] KeyCodes;
        public byte SequenceLength;
        public KeyMacro()
        {
        }

        public int Size
        {
            // The size is one length byte plus one byte per key code, so a three-key macro takes
            // four bytes.
            get { return 1 + this.SequenceLength; }
        }
        public byte[] GetBytes()
        {
            byte[] data = new byte[1 + this.SequenceLength];
            try
            {
                int index = 0;
                data[index++] = this.SequenceLength;
                if (this.KeyCodes != null)
                {
                    // If KeyCodes holds fewer than SequenceLength bytes, Array.Copy throws before
                    // copying and the catch swallows it. The result is then the length byte
                    // followed by zeros.
                    Array.Copy(this.KeyCodes, 0, data, index, this.SequenceLength);
                    index += this.SequenceLength;
                }
            }
            catch (Exception)
            {
            }
            return data;
        }

        public bool Load(byte[] data, ref int index)
        {
            bool ret = false;
            try
            {
                this.SequenceLength = data[index++];
                // If the buffer is too short for the declared length, KeyCodes becomes empty but
                // SequenceLength keeps the value read. The index stays just past the length byte,
                // and Load still returns true.
                if ((data.Length - index) >= this.SequenceLength)
                {
                    KeyCodes = new byte[this.SequenceLength];
                    Array.Copy(data, index, this.KeyCodes, 0, this.SequenceLength);
                    index += this.SequenceLength;
                }
                else
                {
                    this.KeyCodes = new byte[0];
                }
                ret = true;
            }
            catch (Exception)
            {
            }
            // This is false only when an exception was thrown, such as for null data or an index
            // already at the end of the buffer.
            return ret;
        }
    }
}
