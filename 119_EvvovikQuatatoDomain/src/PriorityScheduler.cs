/*
 * Runs tasks on a fixed set of dedicated background threads with a chosen priority. Queued tasks
 * go into a single blocking collection. Each thread loops over its consuming enumeration, running
 * whatever it takes and blocking while the collection is empty. Dispose marks the collection
 * complete, waits for every thread to finish the remaining work, then disposes and nulls the
 * collection. Later calls to Dispose do nothing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace Evvovik.Quatato.Domain
{
    public sealed class PriorityScheduler : TaskScheduler, IDisposable
    {
        private readonly List<Thread> _threads;

        private BlockingCollection<Task> _tasks;
        private ThreadPriority _priority;

        public PriorityScheduler(ThreadPriority priority, int numberOfThreads)
        {
            _priority = priority;

            // A count of zero or less is rejected.
            if (numberOfThreads < 1)
                throw new ArgumentOutOfRangeException("numberOfThreads");

            _tasks = new BlockingCollection<Task>();

            _threads =
                Enumerable.Range(0, numberOfThreads)
                    .Select(i =>
                    {
                        var thread = new Thread(() =>
                        {
                            foreach (var t in _tasks.GetConsumingEnumerable())
                                TryExecuteTask(t);
                        })
                        {
                            // As background threads, these do not keep the process alive.
                            IsBackground = true,
                            // Apply priority.
                            Priority = _priority,
                        };
                        // MTA is the apartment state that TryExecuteTaskInline checks.
                        thread.SetApartmentState(ApartmentState.MTA);
                        return thread;
                    }).ToList();

            // Threads start only after the whole list is built.
            _threads.ForEach(t =>
            {
                t.Start();
            });
        }

        public override int MaximumConcurrencyLevel
        {
            // This reports the thread count fixed at construction.
            get { return _threads.Count; }
        }

        public void Dispose()
        {
            if (_tasks != null)
            {
                // After CompleteAdding, each consuming loop ends once the queue is drained, so
                // Join returns once the pending tasks have run.
                _tasks.CompleteAdding();

                foreach (var thread in _threads)
                    thread.Join();

                _tasks.Dispose();
                _tasks = null;
            }
        }

        protected override void QueueTask(Task task)
        {
            _tasks.Add(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            // This returns a snapshot of the tasks still queued.
            return _tasks.ToArray();
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // Multithreaded work must not be inlined to keep multitheading settings.
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.MTA)
                return TryExecuteTask(task);
            
            // Callers on a non-MTA thread are refused inlining, so the task runs on the
            // scheduler's threads.
            return false;
        }
    }
}
