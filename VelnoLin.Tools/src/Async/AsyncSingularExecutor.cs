using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Async
{
    /// <summary>
    /// Runs one asynchronous operation at a time: starting an operation cancels the one still
    /// running, waits until it has ended and then (after an optional delay in ms) runs the new one
    /// with a fresh cancellation token. An operation superseded during its delay or run ends as
    /// canceled (<see cref="OperationCanceledException"/>).
    /// </summary>
    public sealed class AsyncSingularExecutor : IDisposable
    {
        private readonly object _sync = new object();
        private CancellationTokenSource _currentCancellation;
        private Task _currentTask = Task.FromResult(true);
        private bool _disposed;

        public Task ExecuteAsync(Func<CancellationToken, Task> operation, int delay = 0)
        {
            return ExecuteAsync<bool>(async cancellationToken =>
            {
                await operation(cancellationToken).ConfigureAwait(false);
                return true;
            }, delay);
        }

        public Task<T> ExecuteAsync<T>(Func<CancellationToken, Task<T>> operation, int delay = 0)
        {
            if (operation == null)
                throw new ArgumentNullException(nameof(operation));

            Task<T> task;
            lock (_sync)
            {
                if (_disposed)
                    throw new ObjectDisposedException(nameof(AsyncSingularExecutor));

                _currentCancellation?.Cancel();
                var cancellation = new CancellationTokenSource();
                _currentCancellation = cancellation;
                var previous = _currentTask;
                task = RunAfterAsync(previous, operation, delay, cancellation.Token);
                _currentTask = task;
            }

            return task;
        }

        /// <summary>
        /// Runs <paramref name="operation"/> as above, without delay; it is canceled too when
        /// <paramref name="cancellationToken"/> is.
        /// </summary>
        public Task ExecuteAsync(Func<CancellationToken, Task> operation, CancellationToken cancellationToken)
        {
            if (operation == null)
                throw new ArgumentNullException(nameof(operation));

            return ExecuteAsync<bool>(async token =>
            {
                await operation(token).ConfigureAwait(false);
                return true;
            }, cancellationToken);
        }

        /// <summary>
        /// Runs <paramref name="operation"/> as above, without delay; it is canceled too when
        /// <paramref name="cancellationToken"/> is.
        /// </summary>
        public Task<T> ExecuteAsync<T>(Func<CancellationToken, Task<T>> operation, CancellationToken cancellationToken)
        {
            if (operation == null)
                throw new ArgumentNullException(nameof(operation));

            return ExecuteAsync<T>(async token =>
            {
                using (var linked = CancellationTokenSource.CreateLinkedTokenSource(token, cancellationToken))
                {
                    linked.Token.ThrowIfCancellationRequested();
                    return await operation(linked.Token).ConfigureAwait(false);
                }
            });
        }

        /// <summary>
        /// Cancels the running operation and waits until it has ended (its outcome is not passed on).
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

        private static async Task<T> RunAfterAsync<T>(Task previous, Func<CancellationToken, Task<T>> operation, int delay, CancellationToken cancellationToken)
        {
            try
            {
                await previous.ConfigureAwait(false);
            }
            catch (Exception)
            {
                // The previous operation's outcome belongs to its own caller.
            }

            cancellationToken.ThrowIfCancellationRequested();
            if (delay > 0)
                await Task.Delay(delay, cancellationToken).ConfigureAwait(false);

            return await operation(cancellationToken).ConfigureAwait(false);
        }
    }
}
