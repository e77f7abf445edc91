/*
 * Produces a time-based token. A RandomHelper fills a seeded array of pseudo-random ints for the
 * current time window, and CryptographyTEA encrypts its bytes with the caller's secret key. The
 * three properties are copied into a fresh RandomHelper on each call, so changes apply to the next
 * token. The Base64 form wraps lines, appends a final newline and turns every CRLF into LF.
 */
using System;
using Android.Util;
using Java.Lang;
using Debug=FENTETRO.NevoCommon.Diagnostic.Debug;
using Exception=System.Exception;

namespace FENTETRO.Services.Encryption
{
    public class CallerHelper
    {
        /// <summary>
        /// Caller default distance - 1000 ms.
        /// </summary>
        private int errorMs = 1000;
        /// <summary>
        /// Random array size in the caller default size - 32 ints.
        /// </summary>
        private int randomArraySize = 32;
        /// <summary>
        /// Window default size - 5000 ms.
        /// </summary>
        private int windowMs = 5000;

        /// <summary>
        /// Caller distance in ms.
        /// </summary>
        public int ErrorMs
        {
            get { return errorMs; }
            set { errorMs = value; }
        }

        /// <summary>
        /// Random array size in ints.
        /// </summary>
        public int RandomArraySize
        {
            get { return randomArraySize; }
            set { randomArraySize = value; }
        }

        /// <summary>
        /// Window size in ms.
        /// </summary>
        public int WindowMs
        {
            get { return windowMs; }
            set { windowMs = value; }
        }

        /// <summary>
        /// Gets the encrypted key based on a secret key using TEA encryption.
        /// </summary>
        /// <param name="secretKey">Secret key to be used to encoded the randoms.</param>
        /// <returns>Encrypted 32 bytes array based on the encoded random 32 ints array.</returns>
        public byte[] GetEncryptedKey(byte[] secretKey)
        {
            // Initializing the randoms helper, setting timestamps with current time and computing the randoms.
            RandomHelper randomHelper = new RandomHelper();
            // Wall-clock milliseconds since the epoch. With the default 5000 ms window, every call
            // inside the same window gives the same randoms and so the same token for the same
            // key.
            randomHelper.TimeMs = JavaSystem.CurrentTimeMillis();
            randomHelper.WindowMs = WindowMs;
            randomHelper.ErrorMs = ErrorMs;
            randomHelper.RandomArraySize = RandomArraySize;
            // Must run after the properties are set, because the seed is computed from TimeMs and
            // WindowMs at this point.
            randomHelper.CalculateRandoms();

            // Encrypting the randoms encoded byte array using the secret key.
            CryptographyTEA cryptographyHelper = new CryptographyTEA();
            byte[] encrypted = null;
            try
            {
                // Any encryption error, such as a null key or one shorter than 16 bytes, is logged
                // and turned into an empty array rather than thrown.
                encrypted = (byte[])(object)cryptographyHelper.encryptData((sbyte[])(object)randomHelper.RandomBytes, (sbyte[])(object)secretKey);
            }
            catch (Exception e)
            {
                Log.Debug(@"FENTETRO.NevoServies", e.ToString());
                encrypted = new byte[0];
            }
            return encrypted;
        }

        /// <summary>
        /// Gets the encrypted string base64.
        /// </summary>
        /// <param name="secretKey">Secret key to be used to encoded the randoms.</param>
        /// <returns>UTF-8 Base64 String of the encrypted key.</returns>
        public string GetEncryptedStringBase64(byte[] secretKey)
        {
            // Packing the encrypted bytes array into a Base 64 UTF-8 string.
            return (Convert.ToBase64String(GetEncryptedKey(secretKey), Base64FormattingOptions.InsertLineBreaks) + "\n").Replace("\r\n", "\n");
        }
    }
}
