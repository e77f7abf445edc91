/*
 * Holds one length-prefixed byte string used inside RemoteAPI records: a count byte followed by
 * that many bytes, which GetBytes writes and Load reads back at a moving index.
 */
using System;
using System.Collections.Generic;

namespace FENTETRO.Services.Protocol.RemoteAPI
{
    public class LABEL : IRAPIDataStructure
    {
        public LABEL()
        {
        }

        /// <summary>
        /// Count byte plus payload, so a three-byte label takes 4 bytes.
        /// </summary>
        public int Size
        {
            get
            {
                return 1 + Length;
            }
        }

        public const int MaxLabenLength = 255;
        public byte Length;
        public byte[] String = new byte[0];

        public byte[] GetBytes()
        {
            List<byte> bytes = new List<byte>();
            bytes.Add(Length);
            if (String != null && String.Length > 0)
            {
                bytes.AddRange(String);
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// Reads the count byte and, when at least that many bytes remain, copies them and moves
        /// index past them. An index already past the end throws inside the try and returns false.
        /// </summary>
        public bool Load(byte[] data, ref int index)
        {
            bool isLoaded = false;
            try
            {

                Length = data[index++];
                if (data.Length - index >= Length)
                {
                    String = new byte[Length];
                    Array.Copy(data, index, String, 0, Length);
                    index += Length;
                }
                isLoaded = true;
            }
            catch (Exception)
            {
            }
            return isLoaded;
        }

        /// <summary>
        /// Truncates to MaxLabenLength characters so that the count fits in one byte, then keeps
        /// only the low byte of each char; for example 'é' (U+00E9) becomes 0xE9. Null or empty
        /// input gives a zero-length label.
        /// </summary>
        public void SetLabel(string label)
        {
            if (!string.IsNullOrEmpty(label))
            {
                if (label.Length > MaxLabenLength)
                {
                    label = label.Substring(0, MaxLabenLength);
                }
                
                this.Length = (byte)label.Length;
                this.String = new byte[this.Length];
                for (int i = 0; i < this.Length; i++)
                {
                    this.String[i] = (byte)label[i];
                }
            }
            else
            {
                Length = 0;
                String = new byte[0];
            }
        }
    }
}
