using System;
using System.Threading;

namespace VelnoLin.Tools
{
    /// <summary>
    /// The point in time the runs of an <see cref="IntervalScheduler"/> are aligned to.
    /// </summary>
    public enum TimeBoundary
    {
        /// <summary>No alignment: the first run comes one interval after <see cref="IntervalScheduler.Start"/>.</summary>
        NotSet = 0,
    }

    /// <summary>
    /// Runs an action repeatedly on a pool thread, one interval after the end of the previous run,
    /// so two runs never overlap. An exception thrown by the action does not stop the schedule.
    /// </summary>
    public sealed class IntervalScheduler : IDisposable
    {
        private readonly object _sync = new object();
        private readonly TimeBoundary _boundary;
        private readonly Action _action;
        private readonly Timer _timer;
        private TimeSpan _interval;
        private bool _isRunning;
        private bool _isDisposed;

        public IntervalScheduler(TimeBoundary boundary, Action action)
        {
            _boundary = boundary;
            _action = action ?? throw new ArgumentNullException(nameof(action));
            _timer = new Timer(OnTimerElapsed, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Starts (or restarts) the schedule with the given interval.
        /// </summary>
        public void Start(TimeSpan interval)
        {
            if (interval <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(interval), interval, "The interval must be positive.");
            }

            lock (_sync)
            {
                if (_isDisposed)
                {
                    throw new ObjectDisposedException(nameof(IntervalScheduler));
                }

                _interval = interval;
                _isRunning = true;
                _timer.Change(interval, Timeout.InfiniteTimeSpan);
            }
        }

        /// <summary>
        /// Stops further runs; a run in progress completes.
        /// </summary>
        public void Stop()
        {
            lock (_sync)
            {
                _isRunning = false;
                if (!_isDisposed)
                {
                    _timer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                _isRunning = false;
                if (_isDisposed)
                {
                    return;
                }

                _isDisposed = true;
                _timer.Dispose();
            }
        }

        private void OnTimerElapsed(object state)
        {
            lock (_sync)
            {
                if (!_isRunning)
                {
                    return;
                }
            }

            try
            {
                _action();
            }
            catch (Exception)
            {
                // The next run is still scheduled; the action reports its own failures.
            }

            lock (_sync)
            {
                if (_isRunning && !_isDisposed)
                {
                    _timer.Change(_interval, Timeout.InfiniteTimeSpan);
                }
            }
        }
    }
}
