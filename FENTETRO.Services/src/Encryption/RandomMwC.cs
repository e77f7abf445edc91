/*
 * A multiply-with-carry generator whose 64-bit state keeps the current value in its low 32 bits
 * and the carry in its high 32 bits. Each step multiplies the low half by DefaultRandom, adds the
 * carry, and returns the new low 32 bits as an int.
 */
using System;
using Java.Lang;

namespace FENTETRO.Services.Encryption
{
    /// <summary>
    /// Random multiply with carry.
    /// </summary>
    public class RandomMwC
    {
        private const long DefaultRandom = 4294957665L;
        /// <summary>
        /// The only constructor always replaces this initial value with its argument.
        /// </summary>
        private long x = JavaSystem.NanoTime() & 0xffffffffL;
        /// <summary>
        /// Initializes a new instance of the <see cref="RandomMwC" /> class.
        /// </summary>
        /// <param name="x">The x.</param>
        public RandomMwC(long x)
        {
            this.x = x;
        }
        /// <summary>
        /// Gets the next int.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int nextInt()
        {
            long c = DefaultRandom * (x & 0xffffffffL);
            // The mask keeps just the carry's 32 bits after the arithmetic shift.
            long upper = (x >> 32) & 0xffffffffL;
            x = c + upper;
            // For seed 2 the carry is 0, so the first result is the low 32 bits of DefaultRandom
            // times 2.
            return (int)x;
        }
    }
}
