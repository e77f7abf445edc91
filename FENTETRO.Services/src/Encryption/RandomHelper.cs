/*
 * Derives a repeatable array of pseudo-random ints from a time value. TimeMs divided by WindowMs
 * gives a seed for RandomMwC, and the ints are also exposed as little-endian bytes.
 * CalculateRandoms fills the array for the current window. CalculatePossibles fills arrays for the
 * windows containing TimeMs minus and plus ErrorMs. Set the properties before calling either
 * method; the array properties stay null until one of them runs.
 */
using System;
using Java.Lang;

namespace FENTETRO.Services.Encryption
{
    /// <summary>
    /// A helper class for pseudo-random value generation based on a time window.
    /// </summary>
    public class RandomHelper
    {
        private int[][] possible;
        private byte[][] possibleBytes;
        private byte[] randomBytes;
        private int[] randoms;
        private int errorMs = 1000;
        private int randomArraySize = 32;
        /// <summary>
        /// Defaults to construction time; CallerHelper overwrites it before calculating.
        /// </summary>
        private long timeMs = JavaSystem.CurrentTimeMillis();
        private int windowMs = 5000;

        /// <summary>
        /// TimeMs with error.
        /// </summary>
        /// <value>The error in ms.</value>
        public int ErrorMs
        {
            get { return errorMs; }
            set { errorMs = value; }
        }

        /// <summary>
        /// Gets the higher seed.
        /// </summary>
        /// <value>The higher seed.</value>
        public long HigherSeed
        {
            // Integer division truncates. With timeMs 14,500, error 1000 and window 5000,
            // HigherSeed is 15,500/5000 = 3, while Seed and LowerSeed are both 2.
            get { return (timeMs + errorMs) / windowMs; }
        }

        /// <summary>
        /// Gets the lower seed.
        /// </summary>
        /// <value>The lower seed.</value>
        public long LowerSeed
        {
            get { return (timeMs - errorMs) / windowMs; }
        }

        /// <summary>
        /// Gets the possible.
        /// </summary>
        /// <value>The possible.</value>
        public int[][] Possible
        {
            get { return possible; }
        }

        /// <summary>
        /// Gets the possible bytes.
        /// </summary>
        /// <value>The possible bytes.</value>
        public byte[][] PossibleBytes
        {
            get { return possibleBytes; }
        }

        /// <summary>
        /// Random array size in the caller default size - 32 ints.
        /// </summary>
        public int RandomArraySize
        {
            get { return randomArraySize; }
            set { randomArraySize = value; }
        }

        /// <summary>
        /// Gets the random bytes.
        /// </summary>
        /// <value>The random bytes.</value>
        public byte[] RandomBytes
        {
            get { return randomBytes; }
        }

        /// <summary>
        /// Gets the randoms.
        /// </summary>
        /// <value>The randoms.</value>
        public int[] Randoms
        {
            get { return randoms; }
        }

        /// <summary>
        /// Gets the seed.
        /// </summary>
        /// <value>The seed.</value>
        public long Seed
        {
            // A zero WindowMs makes this throw DivideByZeroException.
            get { return timeMs / windowMs; }
        }

        /// <summary>
        /// Time in ms to compute the seed from.
        /// </summary>
        public long TimeMs
        {
            get { return timeMs; }
            set { timeMs = value; }
        }

        /// <summary>
        /// Window duration in ms - 5 seconds.
        /// </summary>
        public int WindowMs
        {
            get { return windowMs; }
            set { windowMs = value; }
        }

        private byte[] ConvertToBytes(int[] ints)
        {
            // Writes each int low byte first, so 0x01020304 becomes 04 03 02 01. The output has
            // RandomArraySize times 4 bytes, 128 at the default.
            var returnbytes = new sbyte[randomArraySize * 4];
            for (var i = 0; i < randomArraySize; i++)
            {
                returnbytes[i * 4] = (sbyte)ints[i];
                returnbytes[i * 4 + 1] = (sbyte)(ints[i] >> 8);
                returnbytes[i * 4 + 2] = (sbyte)(ints[i] >> 16);
                returnbytes[i * 4 + 3] = (sbyte)(ints[i] >> 24);
            }
            // The cast through object relabels the sbyte array as byte[], which the CLR allows
            // between same-size element types.
            return (byte[])(object)returnbytes;
        }

        /// <summary>
        /// Create all possible values for high and low time.
        /// </summary>
        /// <returns>System.Int32[][].</returns>
        private int[][] CreatePossibles()
        {
            // Index 0 is the lower window and index 1 the higher; both equal the Seed array when
            // ErrorMs does not cross a window boundary.
            return new int[][]
                {
                    CreateRandoms(LowerSeed),
                    CreateRandoms(HigherSeed)
                };
        }

        private int[] CreateRandoms()
        {
            return CreateRandoms(Seed);
        }

        /// <summary>
        /// Create random values based on seed.
        /// </summary>
        /// <param name="seed">The seed.</param>
        /// <returns>Array of random int values.</returns>
        private int[] CreateRandoms(long seed)
        {
            // The same seed always yields the same sequence, so every time within one window
            // produces an identical array.
            RandomMwC r = new RandomMwC(seed);
            int[] intRandoms = new int[randomArraySize];
            for (int index = 0; index < randomArraySize; index++)
            {
                intRandoms[index] = r.nextInt();
            }

            return intRandoms;
        }
        /// <summary>
        /// Calculates all the possible values.
        /// </summary>
        public void CalculatePossibles()
        {
            // possible and possibleBytes stay index-aligned: lower window at 0, higher at 1.
            possible = CreatePossibles();
            possibleBytes = new byte[2][];
            possibleBytes[0] = ConvertToBytes(possible[0]);
            possibleBytes[1] = ConvertToBytes(possible[1]);
        }

        /// <summary>
        /// Calculates the randoms based on time and window milliseconds.
        /// </summary>
        public void CalculateRandoms()
        {
            randoms = CreateRandoms();
            randomBytes = ConvertToBytes(randoms);
        }
    }
}
