/*
 * Serializes a list of key macros as a count byte followed by each macro's own bytes in order;
 * Size is one plus the sum of the macro sizes.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FENTETRO.Services.Protocol.RemoteAPI
{
    public class REC_KEY_ROTATING_MACRO : IRAPIDataStructure
    {
        public KeyMacro[] Macros;

        public byte NumberOfMacros;

        public REC_KEY_ROTATING_MACRO()
        {
        }

        /// <summary>
        /// Macros is read only when the count is nonzero, so a null array is fine for an empty
        /// record. Size has no try, so a null array with a nonzero count throws to the caller.
        /// </summary>
        public int Size
        {
            get
            {
                int count = 1;
                if (NumberOfMacros > 0)
                {
                    foreach (KeyMacro macro in Macros)
                    {
                        count += macro.Size;
                    }
                }

                return count;
            }
        }

        /// <summary>
        /// Writes whatever Macros holds, whatever NumberOfMacros says, so the two must agree for
        /// Load to read the record back.
        /// </summary>
        public byte[] GetBytes()
        {
            List<byte> bytes = new List<byte>();

            try
            {
                bytes.Add(NumberOfMacros);
                if (Macros != null)
                {
                    foreach (KeyMacro macro in Macros)
                    {
                        bytes.AddRange(macro.GetBytes());
                    }
                }
            }
            catch (Exception)
            {

            }

            return bytes.ToArray();
        }

        /// <summary>
        /// Stops at the first macro that fails and returns false, leaving the later Macros entries
        /// null and index after the bytes already consumed.
        /// </summary>
        public bool Load(byte[] data, ref int index)
        {
            bool isLoaded = false;
            try
            {
                NumberOfMacros = data[index++];

                Macros = new KeyMacro[NumberOfMacros];
                isLoaded = true;
                for (int i = 0; i < NumberOfMacros; i++)
                {
                    Macros[i] = new KeyMacro();
                    if (!Macros[i].Load(data, ref index))
                    {
                        isLoaded = false;
                        return isLoaded;
                    }
                }

                // Reached only when every macro loaded, so success is set after the loop.
                isLoaded = true;
            }
            catch (Exception)
            {
            }
            return isLoaded;
        }
    }
}
