/*
 * Serializes one key macro followed by Macro.SequenceLength delay bytes, so the record size is
 * Macro.Size + Macro.SequenceLength.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FENTETRO.Services.Protocol.RemoteAPI
{
    public class REC_KEY_DELAYED_MACRO :IRAPIDataStructure
    {
        public byte[] Delays;
       
        public KeyMacro Macro = new KeyMacro();

        public REC_KEY_DELAYED_MACRO()
        {
        }

        public int Size
        {
            get
            {
                return Macro.Size + Macro.SequenceLength;
            }
        }

        /// <summary>
        /// Delays is written only when the sequence length is positive, and it must then hold
        /// exactly that many bytes. A null Delays throws inside the try, and only the macro bytes
        /// are returned.
        /// </summary>
        public byte[] GetBytes()
        {
            List<byte> bytes = new List<byte>();

            try
            {
                bytes.AddRange(Macro.GetBytes());
                if (Macro.SequenceLength > 0)
                {
                    bytes.AddRange(Delays);
                }
            }
            catch (Exception)
            {

            }

            return bytes.ToArray();
        }

        /// <summary>
        /// Delays is sized from the freshly loaded macro, so the macro must be read first. If too
        /// few bytes remain, Array.Copy throws and false is returned.
        /// </summary>
        public bool Load(byte[] data, ref int index)
        {
            bool isLoaded = false;
            try
            {
                Macro = new KeyMacro();
                if (Macro.Load(data, ref index))
                {
                   
                    Delays = new byte[Macro.SequenceLength];
                    Array.Copy(data, index, Delays, 0, Macro.SequenceLength);
                    index += Delays.Length;
                    isLoaded = true;
                }
            }
            catch (Exception)
            {
            }
            return isLoaded;
        }
    }
}
