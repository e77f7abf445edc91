using System;
using System.Collections.Generic;
using System.Text;

namespace FENTETRO.Services.Protocol.RemoteAPI
{
    /// <summary>
    /// A header followed by the raw payload. NextRecord holds the total length of this record.
    /// </summary>
    public class USER_RECORD : IRAPIDataStructure
    {
        public byte[] Data;
        public RECORD_HEADER RecordHeader = new RECORD_HEADER();

        public int Size
        {
            get
            {
                int size = RecordHeader.Size;
                if (this.Data != null)
                {
                    size += Data.Length;
                }

                return size;
            }
        }

        public byte[] GetBytes()
        {
            List<byte> bytes = new List<byte>();
            // Sets NextRecord to the full size, header included. Example: 10 data bytes give 16.
            RecordHeader.NextRecord = (ushort)Size;
            bytes.AddRange(RecordHeader.GetBytes());
            if (this.Data != null)
            {
                bytes.AddRange(this.Data);
            }

            return bytes.ToArray();
        }

        public bool Load(byte[] data, ref int index)
        {
            bool isLoaded = false;
            try
            {
                if (RecordHeader.Load(data, ref index))
                {
                    int size = 0;
                    // The value 0xFFFF marks a record that runs to the end of the buffer. Here
                    // size is the total, header included, like NextRecord.
                    if (RecordHeader.NextRecord == 0xFFFF)
                    {
                        size = data.Length - index + RecordHeader.Size;
                    }
                    else
                    {
                        size = RecordHeader.NextRecord;
                    }

                    if (size - index - 1 <= data.Length)
                    {
                        // The payload is taken as the size minus 6. In the 0xFFFF case that reads
                        // up to the end of the buffer.
                        int dataLenght = size - RecordHeader.Size;
                        this.Data = new byte[dataLenght];
                        Array.Copy(data, index, Data, 0, dataLenght);
                        index += dataLenght;
                        isLoaded = true;
                    }
                }

            }
            catch (Exception)
            {
            }
            return isLoaded;
        }
    }
}
