using System;
using System.Diagnostics;
using System.Threading;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Coalesces bursts of run requests into one call of an action on a pool thread.
    /// <see cref="Run"/> with <c>false</c> (re)starts a quiet period of <c>period</c> ms; the action
    /// runs once no further request came within it, but at the latest <c>absPeriod</c> ms after the
    /// first request still pending (no such limit when <c>absPeriod</c> is negative).
    /// <see cref="Run"/> with <c>true</c> runs the action as soon as possible. The action never runs
    /// twice at the same time. Shutdown is two-phased: <see cref="BeginDispose"/> stops all further
    /// runs, <see cref="EndDispose"/> waits for a run still in progress.
    /// </summary>
    public sealed class TimeoutRunner : IDisposable
    {
        private readonly object _sync = new object();
        private readonly object _executionSync = new object();
        private readonly Action _action;
        private readonly int _period;
        private readonly int _absPeriod;
        private readonly Timer _timer;
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private long? _firstPendingRequestMs;
        private bool _isDisposing;
        private bool _isDisposed;

        /// <param name="action">The action to run.</param>
        /// <param name="period">Quiet period in milliseconds after the last request.</param>
        /// <param name="absPeriod">Longest delay in milliseconds after the first pending request; negative for none.</param>
        public TimeoutRunner(Action action, int period, int absPeriod = -1)
        {
            if (period < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(period), period, "The period must not be negative.");
            }

            _action = action ?? throw new ArgumentNullException(nameof(action));
            _period = period;
            _absPeriod = absPeriod;
            _timer = new Timer(OnTimerElapsed, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Requests a run: immediately, or after the quiet period. Ignored once disposing began.
        /// </summary>
        public void Run(bool immediately)
        {
            lock (_sync)
            {
                if (_isDisposing)
                {
                    return;
                }

                var now = _clock.ElapsedMilliseconds;
                if (_firstPendingRequestMs == null)
                {
                    _firstPendingRequestMs = now;
                }

                long dueTime = immediately ? 0 : _period;
                if (_absPeriod >= 0)
                {
                    var remainingUntilLimit = _absPeriod - (now - _firstPendingRequestMs.Value);
                    dueTime = Math.Max(0, Math.Min(dueTime, remainingUntilLimit));
                }

                _timer.Change(dueTime, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Cancels a pending run and ignores all further requests.
        /// </summary>
        public void BeginDispose()
        {
            lock (_sync)
            {
                _isDisposing = true;
                _firstPendingRequestMs = null;
                if (!_isDisposed)
                {
                    _timer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Waits until a run in progress has finished and releases the timer.
        /// </summary>
        public void EndDispose()
        {
            BeginDispose();

            lock (_executionSync)
            {
                lock (_sync)
                {
                    if (_isDisposed)
                    {
                        return;
                    }

                    _isDisposed = true;
                    _timer.Dispose();
                }
            }
        }

        public void Dispose()
        {
            BeginDispose();
            EndDispose();
        }

        private void OnTimerElapsed(object state)
        {
            lock (_executionSync)
            {
                lock (_sync)
                {
                    if (_isDisposing || _firstPendingRequestMs == null)
                    {
                        return;
                    }

                    // Requests arriving while the action runs start a new pending period.
                    _firstPendingRequestMs = null;
                }

                try
                {
                    _action();
                }
                catch (Exception exception)
                {
                    // A pool thread must not die of the action's exception; the next request runs again.
                    Trace.TraceError("TimeoutRunner action failed: {0}", exception);
                }
            }
        }
    }
}
