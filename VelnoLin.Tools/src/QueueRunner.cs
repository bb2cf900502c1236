using System;
using System.Collections.Generic;
using System.Threading;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Runs queued work items one after another on its own background thread, in the order they
    /// were added. An exception thrown by a work item is passed to the optional error handler and
    /// does not stop the queue. Shutdown is two-phased: <see cref="TriggerShutdown"/> refuses further
    /// items (the queued ones still run), <see cref="WaitForShutdownCompletion"/> waits until the
    /// queue has run empty and the thread has ended.
    /// </summary>
    public sealed class QueueRunner
    {
        private readonly object _sync = new object();
        private readonly Queue<Action> _workItems = new Queue<Action>();
        private readonly Action<Exception> _errorHandler;
        private readonly Thread _thread;
        private bool _shutdownTriggered;

        public QueueRunner(Action<Exception> errorHandler = null, string name = null)
        {
            _errorHandler = errorHandler;
            _thread = new Thread(Run) { IsBackground = true, Name = name ?? nameof(QueueRunner) };
            _thread.Start();
        }

        /// <summary>
        /// Queues a work item; returns false (and drops it) once shutdown was triggered.
        /// </summary>
        public bool AddWorkItem(Action workItem)
        {
            if (workItem == null)
                throw new ArgumentNullException(nameof(workItem));

            lock (_sync)
            {
                if (_shutdownTriggered)
                    return false;

                _workItems.Enqueue(workItem);
                Monitor.PulseAll(_sync);
                return true;
            }
        }

        public void TriggerShutdown()
        {
            lock (_sync)
            {
                _shutdownTriggered = true;
                Monitor.PulseAll(_sync);
            }
        }

        public void WaitForShutdownCompletion()
        {
            TriggerShutdown();
            if (Thread.CurrentThread != _thread)
                _thread.Join();
        }

        private void Run()
        {
            while (true)
            {
                Action workItem;
                lock (_sync)
                {
                    while (_workItems.Count == 0 && !_shutdownTriggered)
                        Monitor.Wait(_sync);

                    if (_workItems.Count == 0)
                        return;

                    workItem = _workItems.Dequeue();
                }

                try
                {
                    workItem();
                }
                catch (Exception exception)
                {
                    _errorHandler?.Invoke(exception);
                }
            }
        }
    }
}
