using System;
using System.Collections.Concurrent;
using System.Diagnostics;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Process-wide record of named actions (start and end time, UTC), e.g. the startup phases,
    /// so their duration can be read later; Measure times a block and traces its duration.
    /// </summary>
    public static class Performance
    {
        private static readonly ConcurrentDictionary<string, DateTime> _startTimes = new ConcurrentDictionary<string, DateTime>();
        private static readonly ConcurrentDictionary<string, DateTime> _endTimes = new ConcurrentDictionary<string, DateTime>();

        /// <summary>
        /// Records the start of an action; a new start clears an end recorded before.
        /// </summary>
        public static void AddActionStartTime(string actionName, DateTime startTime)
        {
            _startTimes[actionName] = startTime;
            _endTimes.TryRemove(actionName, out _);
        }

        /// <summary>
        /// Records the end of an action.
        /// </summary>
        public static void SetActionEndTime(string actionName, DateTime endTime)
        {
            _endTimes[actionName] = endTime;
        }

        /// <summary>
        /// The time between start and end of the action, or null while either is not recorded.
        /// </summary>
        public static TimeSpan? GetActionDuration(string actionName)
        {
            if (actionName != null
                && _startTimes.TryGetValue(actionName, out var start)
                && _endTimes.TryGetValue(actionName, out var end))
            {
                return end - start;
            }

            return null;
        }

        /// <summary>
        /// Times the block it wraps (use it in a using statement) and traces the message followed
        /// by the elapsed milliseconds when disposed.
        /// </summary>
        public static IDisposable Measure(string message)
        {
            return new Measurement(message);
        }

        private sealed class Measurement : IDisposable
        {
            private readonly string _message;
            private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
            private bool _disposed;

            public Measurement(string message)
            {
                _message = message;
            }

            public void Dispose()
            {
                if (_disposed)
                    return;

                _disposed = true;
                _stopwatch.Stop();
                Trace.TraceInformation("{0}{1} ms", _message, _stopwatch.ElapsedMilliseconds);
            }
        }
    }
}
