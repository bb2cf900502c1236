using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Tasks
{
    /// <summary>
    /// A task scheduler that runs its tasks on a fixed number of background threads in the
    /// single-threaded apartment (for work that needs STA, such as WPF imaging or COM).
    /// </summary>
    public sealed class StaTaskScheduler : TaskScheduler, IDisposable
    {
        private readonly BlockingCollection<Task> _tasks = new BlockingCollection<Task>();
        private readonly List<Thread> _threads;

        public StaTaskScheduler(int numberOfThreads)
        {
            if (numberOfThreads < 1)
                throw new ArgumentOutOfRangeException(nameof(numberOfThreads));

            _threads = Enumerable.Range(0, numberOfThreads).Select(i =>
            {
                var thread = new Thread(() =>
                {
                    foreach (var task in _tasks.GetConsumingEnumerable())
                        TryExecuteTask(task);
                });
                thread.IsBackground = true;
                thread.SetApartmentState(ApartmentState.STA);
                return thread;
            }).ToList();

            _threads.ForEach(thread => thread.Start());
        }

        public override int MaximumConcurrencyLevel
        {
            get { return _threads.Count; }
        }

        protected override void QueueTask(Task task)
        {
            _tasks.Add(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return _tasks.ToArray();
        }

        /// <summary>
        /// Runs inline only on one of this scheduler's own (STA) threads.
        /// </summary>
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return Thread.CurrentThread.GetApartmentState() == ApartmentState.STA && TryExecuteTask(task);
        }

        /// <summary>
        /// Lets the threads finish the queued tasks and waits for them.
        /// </summary>
        public void Dispose()
        {
            if (_tasks.IsAddingCompleted)
                return;

            _tasks.CompleteAdding();
            foreach (var thread in _threads)
                thread.Join();
            _tasks.Dispose();
        }
    }
}
