/*
 * XORs each byte with the low byte of a Key char, cycling through Key from offset Keylen / 3, so
 * applying vencr twice restores the input.
 */
namespace FENTETRO.NevoCommon.Encryption
{
    public class Scrambler
    {
        #region Private Members

        static readonly string Key = "SCRAMBLER_KEY_PLACEHOLDER";

        static readonly int Keylen = Key.Length;
        #endregion

        /*
        This is a symmetric XOR scrambling: applying it twice returns
        the original data.
        */
        public static byte[] vencr(byte[] buf)
        {
            byte[] ret = new byte[buf.Length];
            int j = Keylen / 3;

            int blen = buf.Length;

            int i = 0;
            while (i < blen)
            {
                // j % Keylen wraps the key index; an empty buf gives an empty result.
                ret[i] = (byte)(buf[i++] ^ Key[j++ % Keylen]);
            }
            return ret;
        }
    }
}
