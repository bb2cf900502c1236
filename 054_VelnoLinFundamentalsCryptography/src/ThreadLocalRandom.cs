using System;
using System.Threading;

namespace VelnoLin.Fundamentals.Cryptography
{
    /// <summary>
    /// Gives every thread its own <see cref="Random"/>, seeded apart from the others, so that
    /// concurrent callers neither share state nor get equal sequences.
    /// </summary>
    internal static class ThreadLocalRandom
    {
        private static int _seed = Environment.TickCount;

        private static readonly ThreadLocal<Random> _random =
            new ThreadLocal<Random>(() => new Random(Interlocked.Increment(ref _seed)));

        /// <summary>
        /// The random generator of the current thread.
        /// </summary>
        public static Random Instance => _random.Value;
    }
}
