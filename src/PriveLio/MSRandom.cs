/*
 * Linear congruential generator. Each draw sets seed to seed*214013+2531011 and keeps bits 16 to
 * 30, so a draw is always 0 to 32767. The Next overloads then reduce it by modulo. Without a given
 * seed, it starts from whole seconds since 1970 in local time.
 */
using System;

namespace PriveLio
{
    public class MSRandom
    {
        long seed;
        public MSRandom()
        {
            DateTime nowTime = DateTime.Now.ToLocalTime();
            DateTime epoch = new DateTime(1970, 1, 1).ToLocalTime();

            seed = (long)(nowTime - epoch).TotalSeconds;
        }
        public MSRandom(long _seed)
        {
            seed = _seed;
        }

        public int Next()
        {
            return (int)(RandomTable() % int.MaxValue);
        }

        public int Next(int max)
        {
            // A max of zero throws DivideByZeroException.
            return (int)(RandomTable() % max);
        }

        public int Next(int min, int max)
        {
            Diagnostics.Debugger.Assert(min <= max, "PriveLio.MSRandom - Min can not be larget than the Max.");
            // Range is [min, max). For example, min 5 and max 8 give 5, 6 or 7. Min equal to max
            // gives min.
            if (min == max)
                return min;
            return (int)(RandomTable() % (max - min)) + min;
        }

        long RandomTable()
        {
            seed = (seed * 214013L + 2531011L);

            // Example: from seed 0 the new seed is 2531011, and 2531011>>16 is 38, so the draw is
            // 38. The 64-bit multiply wraps silently on overflow.
            return (seed >> 16) & 0x7fff;
        }
    }
}
