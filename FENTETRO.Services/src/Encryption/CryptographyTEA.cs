/*
 * Encrypts and decrypts byte arrays with a 32-round TEA-style routine over pairs of 32-bit ints,
 * keyed by the first 16 bytes of the key. encryptData stores the plain length in the first int and
 * packs the bytes big-endian into ints, padded to whole 8-byte blocks. It then scrambles every
 * pair after that length int and unpacks all ints back to bytes. decryptData reverses these steps
 * and uses the leading length to drop the padding. makeSeed reloads _privateSeed on each call, so
 * an instance shares that key state between calls.
 */
using System;

namespace FENTETRO.Services.Encryption
{
    public class CryptographyTEA
    {
        private const int Cycles = 32;
        /// <summary>
        /// Equals Delta times Cycles modulo 2^32, the running sum reached after the last encryption
        /// round, which is where decryption starts.
        /// </summary>
        private const uint DecryptSum = 0xC6EF3720;
        private const uint Delta = 0x9E3779B9;
        /// <summary>
        /// makeSeed reads only the first 16 bytes, so any longer key bytes are ignored.
        /// </summary>
        private const int MINIMUMKEYSIZE = 16;
        private const int PRIVATESEEDSIZE = 4;

        /// <summary>
        /// Replaced by makeSeed at the start of every encrypt and decrypt.
        /// </summary>
        private int[] _privateSeed = new int[]{0,0,0,0 };
        //______________________________________________________________________________________
        //
        public CryptographyTEA()
        {
        }
        //______________________________________________________________________________________
        //
        private void makeSeed(sbyte[] key)
        {
            if (key != null)
            {
                _privateSeed = new int[4];
                int j = 0;
                // Reads key bytes 0 to 15 as four little-endian ints; for example, bytes 01 02 03
                // 04 give 0x04030201 for the first seed word.
                for (int index = 0; index < 4; index++)
                    _privateSeed[index] = (key[j++] & 0xff) |
                                          ((key[j++] & 0xff) << 8) |
                                          ((key[j++] & 0xff) << 16) |
                                          ((key[j++] & 0xff) << 24);
            }
        }
        //______________________________________________________________________________________
        //
        internal virtual void packInputData(sbyte[] src, int[] dest, int destOffset)
        {
            // Packs bytes big-endian, four per int, starting at dest[destOffset]. Bytes 0x12, 0x34
            // give 0x12340000, and the unused low bytes stay zero as padding. Each new int is
            // cleared before use, and the guard stops the clear from writing past the end when the
            // data exactly fills the array.
            int i = 0;
            var bitShift = 24;
            var destStart = destOffset;
            dest[destStart] = 0;
            for (; i < src.Length; i++)
            {
                dest[destStart] |= ((src[i] & 0xff) << bitShift);
                if (bitShift == 0)
                {
                    bitShift = 24;
                    destStart++;
                    if (destStart < dest.Length) dest[destStart] = 0;
                }
                else
                {
                    bitShift -= 8;
                }
            }
        }
        //______________________________________________________________________________________
        //
        internal virtual void scrambleData(int[] buffer)
        {
            // Starts at index 1, so buffer[0], the length, is never scrambled. Each following pair
            // is one 64-bit block, which needs an odd buffer length.
            for (var src = 1; src < buffer.Length; src += 2)
            {
                var remainingLogicalCells = Cycles;
                var x = buffer[src];
                var y = buffer[src + 1];
                var sum = 0x00000000;

                while (remainingLogicalCells-- > 0)
                {             // Basic cycle start
                    sum += unchecked((int)0x9E3779B9);
                    // The uint cast makes the right shift logical, so sign bits never shift in;
                    // additions wrap modulo 2^32.
                    x += ((((y << 4) + _privateSeed[0]) ^ y) + (sum ^ (int)((uint)y >> 5))) + _privateSeed[1];
                    y += ((((x << 4) + _privateSeed[2]) ^ x) + (sum ^ (int)((uint)x >> 5))) + _privateSeed[3];
                }
                buffer[src] = x;
                buffer[src + 1] = y;
            }
        }
        //______________________________________________________________________________________
        //
        internal virtual sbyte[] unpackInputData(int[] src, int srcOffset, int destLength)
        {
            // Reverses the packing: each int gives its bytes from most to least significant. For
            // example, 0x12340000 with destLength 2 yields 0x12, 0x34.
            var dest = new sbyte[destLength];
            var srcStart = srcOffset;
            int bitShift = 0;
            for (int i = 0; i < destLength; i++)
            {
                dest[i] = (sbyte)((src[srcStart] >> (24 - bitShift * 8)) & 0xff);
                bitShift++;
                if (bitShift == 4)
                {
                    bitShift = 0;
                    srcStart++;
                }
            }
            return dest;
        }
        //______________________________________________________________________________________
        //
        internal virtual void unscrambleData(int[] buffer)
        {
            // Runs the rounds backwards: y is undone before x, and sum steps down by the round
            // constant after each round.
            for (var src = 1; src < buffer.Length; src += 2)
            {
                var remainingLogicalCells = Cycles;
                var x = buffer[src];
                var y = buffer[src + 1];
                var sum = unchecked((int)0xC6EF3720);

                while (remainingLogicalCells-- > 0)
                {
                    y -= ((((x << 4) + _privateSeed[2]) ^ x) + (sum ^ (int)((uint)x >> 5))) + _privateSeed[3];
                    x -= ((((y << 4) + _privateSeed[0]) ^ y) + (sum ^ (int)((uint)y >> 5))) + _privateSeed[1];
                    sum -= unchecked((int)0x9E3779B9);
                }
                buffer[src] = x;
                buffer[src + 1] = y;
            }
        }
        //______________________________________________________________________________________
        //
        public virtual sbyte[] decryptData(sbyte[] data, sbyte[] key)
        {
            if (key == null)
                throw new Exception("Invalid key: Key was null");
            if (key.Length < MINIMUMKEYSIZE)
                throw new Exception("Invalid key: Length was less than 16 bytes");
            if (data == null)
                throw new Exception("No data to encrypt!");
            // Requires a whole number of ints and an odd int count, which is the length int plus
            // pairs. For example, 20 bytes give 5 ints and pass, while 16 bytes give 4 ints and
            // are rejected.
            if (data.Length % 4 != 0 || data.Length / 4 % 2 != 1)
                throw new Exception("Encrypted data size not matched.");

            // Load key material
            makeSeed(key);

            // Unpack data into buffer, unscramble, and return unencrypted data.
            var buffer = new int[data.Length / 4];
            packInputData(data, buffer, 0);
            unscrambleData(buffer);
            // buffer[0] holds the original plain length, so reading that many bytes from index 1
            // drops the block padding.
            return unpackInputData(buffer, 1, buffer[0]);
        }
        //______________________________________________________________________________________
        //
        public sbyte[] encryptData(sbyte[] data, sbyte[] key)
        {
            if (key == null)
                throw new Exception("Invalid key: Key was null");
            if (key.Length < MINIMUMKEYSIZE)
                throw new Exception("Invalid key: Length was less than 16 bytes");
            if (data == null)
                throw new Exception("No data to encrypt!");

            // Load key material
            makeSeed(key);

            // Pack data into buffer, scramble, and return encrypted data.
            var buffer = new int[(data.Length / 8 + (data.Length % 8 == 0 ? 0 : 1)) * 2 /*data length*/ + 1 /*length integer for data array length*/];
            // Worked size: 32 data bytes make 4 blocks, so 8 ints plus 1 length int, and 36 output
            // bytes. 5 bytes round up to 1 block, giving 3 ints and 12 bytes.
            buffer[0] = data.Length;
            packInputData(data, buffer, 1);
            scrambleData(buffer);
            // The whole buffer, including the unscrambled length int, becomes the ciphertext.
            return unpackInputData(buffer, 0, buffer.Length * 4);
        }

    }
}
