using System;
using System.Diagnostics;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Tells whether a time span, started with <see cref="StartNew"/>, has run out; measured on a
    /// monotonic clock, so changes of the system time don't affect it.
    /// </summary>
    public sealed class ExpirationWatch
    {
        private readonly Stopwatch _stopwatch;

        private ExpirationWatch(TimeSpan duration)
        {
            Duration = duration;
            _stopwatch = Stopwatch.StartNew();
        }

        /// <summary>
        /// Starts a watch that expires after the given duration.
        /// </summary>
        public static ExpirationWatch StartNew(TimeSpan duration)
        {
            return new ExpirationWatch(duration);
        }

        public TimeSpan Duration { get; }

        /// <summary>
        /// True once the duration has fully elapsed.
        /// </summary>
        public bool IsExpired => _stopwatch.Elapsed >= Duration;
    }
}
