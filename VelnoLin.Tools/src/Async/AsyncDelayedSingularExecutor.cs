using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Async
{
    /// <summary>
    /// Runs the last of several quickly queued asynchronous operations once: each call supersedes
    /// (cancels) the operation queued before it, waits the given delay (in ms) and, unless another
    /// call superseded it meanwhile, waits until the previous operation has ended and then runs.
    /// A superseded operation ends as canceled (<see cref="OperationCanceledException"/>), as does
    /// one whose caller token is canceled.
    /// </summary>
    public sealed class AsyncDelayedSingularExecutor : IDisposable
    {
        private readonly object _sync = new object();
        private CancellationTokenSource _currentCancellation;
        private Task _currentTask = Task.FromResult(true);
        private bool _disposed;

        public Task ExecuteAsync(Func<CancellationToken, Task> operation, int delay = 0, CancellationToken cancellationToken = default)
        {
            if (operation == null)
                throw new ArgumentNullException(nameof(operation));

            return ExecuteAsync<bool>(async token =>
            {
                await operation(token).ConfigureAwait(false);
                return true;
            }, delay, cancellationToken);
        }

        public Task<T> ExecuteAsync<T>(Func<CancellationToken, Task<T>> operation, int delay = 0, CancellationToken cancellationToken = default)
        {
            if (operation == null)
                throw new ArgumentNullException(nameof(operation));

            Task<T> task;
            lock (_sync)
            {
                if (_disposed)
                    throw new ObjectDisposedException(nameof(AsyncDelayedSingularExecutor));

                _currentCancellation?.Cancel();
                var cancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                _currentCancellation = cancellation;
                task = RunDelayedAsync(_currentTask, operation, delay, cancellation);
                _currentTask = task;
            }

            return task;
        }

        /// <summary>
        /// Cancels the queued or running operation (its caller sees it end as canceled).
        /// </summary>
        public void Cancel()
        {
            lock (_sync)
            {
                _currentCancellation?.Cancel();
            }
        }

        /// <summary>
        /// Waits up to <paramref name="millisecondsTimeout"/> ms (<see cref="Timeout.Infinite"/>
        /// for no limit) until the last queued operation has ended, whatever its outcome; false on
        /// timeout.
        /// </summary>
        public bool Wait(int millisecondsTimeout)
        {
            Task current;
            lock (_sync)
            {
                current = _currentTask;
            }

            try
            {
                return current.Wait(millisecondsTimeout);
            }
            catch (AggregateException)
            {
                // The operation's own caller sees its outcome.
                return true;
            }
        }

        /// <summary>
        /// Cancels the queued or running operation and waits until it has ended (its outcome is
        /// not passed on).
        /// </summary>
        public async Task CancelAndWaitAsync()
        {
            Task current;
            lock (_sync)
            {
                _currentCancellation?.Cancel();
                current = _currentTask;
            }

            try
            {
                await current.ConfigureAwait(false);
            }
            catch (Exception)
            {
                // The operation's own caller sees its outcome.
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                if (_disposed)
                    return;
                _disposed = true;
                _currentCancellation?.Cancel();
            }
        }

        private static async Task<T> RunDelayedAsync<T>(Task previous, Func<CancellationToken, Task<T>> operation, int delay, CancellationTokenSource cancellation)
        {
            var cancellationToken = cancellation.Token;

            // The delay runs while the previous operation may still be busy, so calls made within
            // the delay coalesce into the last one.
            if (delay > 0)
                await Task.Delay(delay, cancellationToken).ConfigureAwait(false);

            try
            {
                await previous.ConfigureAwait(false);
            }
            catch (Exception)
            {
                // The previous operation's outcome belongs to its own caller.
            }

            cancellationToken.ThrowIfCancellationRequested();
            return await operation(cancellationToken).ConfigureAwait(false);
        }
    }
}
