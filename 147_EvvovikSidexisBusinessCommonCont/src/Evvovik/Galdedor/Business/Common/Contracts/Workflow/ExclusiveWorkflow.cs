/*
 * Serializes workflows across the process by sharing one static lock object. TryEnter calls
 * Monitor.TryEnter on it, and on success stores the message text, sets the static flag and
 * publishes ExclusiveWorkflowStateChanged with true. Dispose undoes these steps and publishes
 * false. Call Dispose on the thread that entered.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    using System;
    using System.Threading;
    using VelnoLin.Tools.Extensions.Events.Contracts;

    /// <summary>
    /// Kapselt einen non reentrant monitor
    /// </summary>
    public class ExclusiveWorkflow : IDisposable
    {
        // Object used for synchronization between all exclusive workflows
        public static readonly object exlusiveWorkflowToken = new object();

        /// <summary>
        /// Static, so shared by every instance; IsLocked reads it.
        /// </summary>
        private static bool _isLocked;

        /// <summary>
        /// Per instance, so Dispose releases only a monitor this instance acquired.
        /// </summary>
        private bool _hasMonitor;

        private readonly IOwsEventAggregator _eventAggregator;

        private bool _disposed;

        public ExclusiveWorkflow(IOwsEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public static string RunningWorkflowMessageText { get; private set; }

        public bool TryEnter(string runningTaskMessageText, int timeout = 0)
        {
            // With the default timeout of 0 this returns at once instead of waiting.
            _hasMonitor = Monitor.TryEnter(exlusiveWorkflowToken, timeout);

            if (_hasMonitor)
            {
                RunningWorkflowMessageText = runningTaskMessageText;
                _isLocked = true;
                _eventAggregator.GetEvent<ExclusiveWorkflowStateChanged>().Publish(true);
            }

            return _hasMonitor;
        }

        /// <summary>
        /// Der <see cref="ExclusiveWorkflow" /> gilt als nicht gesperrt vom aufrufer, wenn der Workflow nicht gelockt IST
        /// </summary>
        public static bool IsLocked => _isLocked;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            // A finalizer-style call with disposing false skips the release.
            if (disposing && _hasMonitor)
            {
                RunningWorkflowMessageText = string.Empty;
                _isLocked = false;
                _hasMonitor = false;
                // Monitor.Exit throws SynchronizationLockException if the calling thread does not
                // own the lock.
                Monitor.Exit(exlusiveWorkflowToken);

                _eventAggregator.GetEvent<ExclusiveWorkflowStateChanged>().Publish(false);
            }

            _disposed = true;
        }
    }
}
