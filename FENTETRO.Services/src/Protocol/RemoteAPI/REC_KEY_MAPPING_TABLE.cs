/*
 * Serializes a key remapping table as a count byte N, then N current key codes, then N new key
 * codes paired by position, for 1 + 2N bytes in all.
 */
using System;
using System.Collections.Generic;

namespace FENTETRO.Services.Protocol.RemoteAPI
{
    public class REC_KEY_MAPPING_TABLE : IRAPIDataStructure
    {
        public byte[] CurrentKeyCodes;
        public byte[] NewKeyCodes;
        public byte NumberOfKeys;

        public REC_KEY_MAPPING_TABLE()
        {
        }

        public int Size
        {
            get
            {
                return 1 + NumberOfKeys * 2;
            }
        }

        /// <summary>
        /// With N = 2 and arrays {1, 2} and {7, 8}, the output is 2, 1, 2, 7, 8. The codes are
        /// written only when CurrentKeyCodes is non-null.
        /// </summary>
        public byte[] GetBytes()
        {
            List<byte> bytes = new List<byte>();

            try
            {
                bytes.Add(NumberOfKeys);
                if (CurrentKeyCodes != null)
                {
                    bytes.AddRange(CurrentKeyCodes);
                    bytes.AddRange(NewKeyCodes);
                }
            }
            catch (Exception)
            {

            }

            return bytes.ToArray();
        }

        /// <summary>
        /// With N = 0 the arrays keep their previous contents. A buffer too short for the 2N code
        /// bytes makes Array.Copy throw, and false is returned.
        /// </summary>
        public bool Load(byte[] data, ref int index)
        {
            bool isLoaded = false;
            try
            {
                NumberOfKeys = data[index++];
                if (NumberOfKeys > 0)
                {
                    CurrentKeyCodes = new byte[NumberOfKeys];
                    Array.Copy(data, index, CurrentKeyCodes, 0, NumberOfKeys);
                    index += NumberOfKeys;
                    NewKeyCodes = new byte[NumberOfKeys];
                    Array.Copy(data, index, NewKeyCodes, 0, NumberOfKeys);
                    index += NumberOfKeys;
                }
                isLoaded = true;
            }
            catch (Exception)
            {
            }
            return isLoaded;
        }
    }
}
