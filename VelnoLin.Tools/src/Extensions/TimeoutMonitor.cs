using System;
using System.Diagnostics;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Measures the block it wraps (use it in a using statement) and writes a trace warning on
    /// disposal when the block took longer than the given number of milliseconds.
    /// </summary>
    public sealed class TimeoutMonitor : IDisposable
    {
        private readonly string _operation;
        private readonly int _timeoutMilliseconds;
        private readonly Stopwatch _stopwatch;
        private bool _disposed;

        public TimeoutMonitor(string operation, int timeoutMilliseconds)
        {
            _operation = operation;
            _timeoutMilliseconds = timeoutMilliseconds;
            _stopwatch = Stopwatch.StartNew();
        }

        public TimeSpan Elapsed => _stopwatch.Elapsed;

        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;
            _stopwatch.Stop();
            if (_stopwatch.ElapsedMilliseconds > _timeoutMilliseconds)
            {
                Trace.TraceWarning("{0} took {1} ms, longer than {2} ms.", _operation, _stopwatch.ElapsedMilliseconds, _timeoutMilliseconds);
            }
        }
    }
}
