using System;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.PatientManagement.Internal
{
    /// <summary>
    /// Runs work away from the calling (UI) thread.
    /// </summary>
    internal static class TaskHelper
    {
        /// <summary>
        /// Runs the function on the default task scheduler (the thread pool), so the caller's
        /// thread is not blocked and no object is touched across the UI thread; the result is
        /// handed back to the awaiting caller. A cancelled token keeps the function from starting.
        /// </summary>
        public static Task<T> RunViaTaskSchedulerAsync<T>(Func<T> function, CancellationToken cancellationToken)
        {
            if (function == null) throw new ArgumentNullException(nameof(function));

            return Task.Factory.StartNew(function, cancellationToken, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
        }
    }
}
