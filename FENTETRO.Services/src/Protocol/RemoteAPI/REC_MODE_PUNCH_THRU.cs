/*
 * Serializes a punch-through table as a count byte N, N key codes, and then N source mode key
 * codes paired by position, always 1 + 2N bytes long.
 */
using System;

namespace FENTETRO.Services.Protocol.RemoteAPI
{
    public class REC_MODE_PUNCH_THRU : IRAPIDataStructure
    {
        public byte[] KeyCodes;

        public byte NumberOfKeys;

        public byte[] SourceModeKeyCodes;

        public REC_MODE_PUNCH_THRU()
        {
        }

        public int Size
        {
            get
            {
                return 1 + NumberOfKeys * 2;
            }
        }

        public byte[] GetBytes()
        {
            // The buffer is sized from N up front, so arrays that are null or the wrong length
            // leave zeros rather than changing the length. Example: N = 2, KeyCodes {5, 6} and a
            // null SourceModeKeyCodes give 2, 5, 6, 0, 0.
            byte[] bytes = new byte[1 + NumberOfKeys * 2];

            try
            {
                int index = 0;

                bytes[index++] = NumberOfKeys;
                if (KeyCodes != null && NumberOfKeys > 0 && KeyCodes.Length == NumberOfKeys)
                {
                    Array.Copy(KeyCodes, 0, bytes, index, KeyCodes.Length);
                    index += KeyCodes.Length;
                    if (SourceModeKeyCodes != null && NumberOfKeys > 0 && SourceModeKeyCodes.Length == NumberOfKeys)
                    {
                        Array.Copy(SourceModeKeyCodes, 0, bytes, index, SourceModeKeyCodes.Length);
                    }
                }
            }
            catch (Exception)
            {
                // If copying throws, callers get null rather than a partial array.
                bytes = null;
            }

            return bytes;
        }

        /// <summary>
        /// With N = 0 the previous arrays are kept. If the buffer is too short for the 2N bytes,
        /// Array.Copy throws and false is returned.
        /// </summary>
        public bool Load(byte[] data, ref int index)
        {
            bool isLoaded = false;
            try
            {
                NumberOfKeys = data[index++];
                if (NumberOfKeys > 0)
                {

                    KeyCodes = new byte[NumberOfKeys];
                    SourceModeKeyCodes = new byte[NumberOfKeys];

                    Array.Copy(data, index, KeyCodes, 0, NumberOfKeys);
                    index += NumberOfKeys;
                    Array.Copy(data, index, SourceModeKeyCodes, 0, NumberOfKeys);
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
