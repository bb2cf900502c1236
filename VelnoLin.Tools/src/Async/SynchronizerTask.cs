using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Async
{
    /// <summary>
    /// An awaitable that serializes attached work (e.g. an initialization and what must follow
    /// it): every piece of work runs after the work attached before it has ended, whatever that
    /// one's outcome. Awaiting the synchronizer waits until the work attached last has ended and
    /// passes on its outcome; before any work has been attached it does not complete.
    /// </summary>
    public sealed class SynchronizerTask
    {
        private readonly object _sync = new object();
        private readonly TaskCompletionSource<bool> _firstRun = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        private Task _tail;

        /// <summary>
        /// The task of the work attached last (pending until work is attached).
        /// </summary>
        public Task Task
        {
            get
            {
                lock (_sync)
                {
                    return _tail ?? _firstRun.Task;
                }
            }
        }

        /// <summary>
        /// True once work has been attached and the work attached last has ended.
        /// </summary>
        public bool IsCompleted => Task.IsCompleted;

        /// <summary>
        /// Attaches <paramref name="work"/> without waiting for it.
        /// </summary>
        public void RunAttached(Func<Task> work) => RunAsync(work);

        /// <summary>
        /// Attaches <paramref name="work"/> without waiting for it.
        /// </summary>
        public void RunAttached(Action work) => RunAsync(work);

        /// <summary>
        /// Attaches <paramref name="work"/>; the returned task ends with it.
        /// </summary>
        public Task RunAsync(Action work)
        {
            if (work == null)
                throw new ArgumentNullException(nameof(work));

            return RunAsync(() =>
            {
                work();
                return Task.FromResult(true);
            });
        }

        /// <summary>
        /// Attaches <paramref name="work"/>; the returned task ends with it.
        /// </summary>
        public Task RunAsync(Func<Task> work)
        {
            if (work == null)
                throw new ArgumentNullException(nameof(work));

            lock (_sync)
            {
                var first = _tail == null;
                var task = RunAfterAsync(_tail ?? Task.FromResult(true), work);
                _tail = task;

                if (first)
                {
                    // Those who awaited before any work was attached wait for this first work.
                    task.ContinueWith(t =>
                    {
                        if (t.IsFaulted)
                            _firstRun.TrySetException(t.Exception.InnerExceptions);
                        else if (t.IsCanceled)
                            _firstRun.TrySetCanceled();
                        else
                            _firstRun.TrySetResult(true);
                    }, TaskContinuationOptions.ExecuteSynchronously);
                }

                return task;
            }
        }

        public TaskAwaiter GetAwaiter() => Task.GetAwaiter();

        public ConfiguredTaskAwaitable ConfigureAwait(bool continueOnCapturedContext) => Task.ConfigureAwait(continueOnCapturedContext);

        private static async Task RunAfterAsync(Task previous, Func<Task> work)
        {
            try
            {
                await previous.ConfigureAwait(false);
            }
            catch (Exception)
            {
                // The previous work's outcome belongs to its own caller.
            }

            await work().ConfigureAwait(false);
        }
    }
}
