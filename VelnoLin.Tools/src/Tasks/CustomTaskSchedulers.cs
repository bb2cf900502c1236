using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Tasks
{
    /// <summary>
    /// Task schedulers shared by the program for work of a given thread priority.
    /// </summary>
    public static class CustomTaskSchedulers
    {
        private static readonly Lazy<TaskScheduler> _belowNormalPriorityScheduler =
            new Lazy<TaskScheduler>(() => new PriorityTaskScheduler(ThreadPriority.BelowNormal, Environment.ProcessorCount));

        /// <summary>
        /// Runs tasks on background threads of below-normal priority, so background work (drops,
        /// rendering ahead) gives way to the user interface.
        /// </summary>
        public static TaskScheduler BelowNormalPriorityScheduler => _belowNormalPriorityScheduler.Value;

        private sealed class PriorityTaskScheduler : TaskScheduler
        {
            private readonly BlockingCollection<Task> _tasks = new BlockingCollection<Task>();
            private readonly ThreadPriority _priority;
            private readonly int _maximumConcurrencyLevel;

            public PriorityTaskScheduler(ThreadPriority priority, int maximumConcurrencyLevel)
            {
                _priority = priority;
                _maximumConcurrencyLevel = Math.Max(1, maximumConcurrencyLevel);
                for (int i = 0; i < _maximumConcurrencyLevel; i++)
                {
                    var thread = new Thread(() =>
                    {
                        foreach (var task in _tasks.GetConsumingEnumerable())
                        {
                            TryExecuteTask(task);
                        }
                    });
                    thread.IsBackground = true;
                    thread.Priority = _priority;
                    thread.Start();
                }
            }

            public override int MaximumConcurrencyLevel => _maximumConcurrencyLevel;

            protected override void QueueTask(Task task)
            {
                _tasks.Add(task);
            }

            protected override IEnumerable<Task> GetScheduledTasks()
            {
                return _tasks.ToArray();
            }

            /// <summary>
            /// Runs inline only on a thread of the scheduler's own priority.
            /// </summary>
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                return Thread.CurrentThread.Priority == _priority && Thread.CurrentThread.IsBackground && TryExecuteTask(task);
            }
        }
    }
}
