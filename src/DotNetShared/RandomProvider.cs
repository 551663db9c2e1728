using System;
using System.Threading;

namespace ZenriVel.DotNetShared
{
    /// <summary>
    /// Hands out one Random per thread, since Random is not safe to share between threads.
    /// </summary>
    public static class RandomProvider
    {
        private static int seed = Environment.TickCount;

        // Each thread's Random gets its own seed, so threads started together do not repeat
        // each other's numbers.
        private static readonly ThreadLocal<Random> threadRandom =
            new ThreadLocal<Random>(() => new Random(Interlocked.Increment(ref seed)));

        public static Random GetThreadRandom()
        {
            return threadRandom.Value;
        }
    }
}
