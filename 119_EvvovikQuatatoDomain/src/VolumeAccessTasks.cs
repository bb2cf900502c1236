/*
 * Tracks running tasks in one shared instance and runs a callback after the tasks tracked at that
 * moment finish. AddTask records a task and a continuation removes it on completion;
 * EnqueueWhenAllFinished snapshots the list under the lock.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Quatato.Domain
{
    public class VolumeAccessTasks
    {
        private static readonly VolumeAccessTasks instance = new VolumeAccessTasks();
        /// <summary>
        /// A plain list, read and changed by callers and by task continuations under a lock on the list itself.
        /// </summary>
        private readonly List<Task> _mCurrentTask;

        public VolumeAccessTasks()
        {
            _mCurrentTask = new List<Task>();
        }

        public static VolumeAccessTasks Instance => instance;

        public void AddTask(Task t)
        {
            Trace.WriteLine("Adding task");
            lock (_mCurrentTask)
                _mCurrentTask.Add(t);
            // With no continuation options this runs whether the task succeeds, faults or is
            // cancelled, so finished tasks leave the list.
            t.ContinueWith((previousTask) =>
            {
                Trace.WriteLine("Removing Task");
                lock (_mCurrentTask)
                    _mCurrentTask.Remove(t);
            });
        }

        public void EnqueueWhenAllFinished(System.Action<Task[]> action)
        {
            Task[] pending;
            lock (_mCurrentTask)
                pending = _mCurrentTask.ToArray();
            // With nothing pending the action runs at once on the calling thread and receives
            // null, not an empty array.
            if (pending.Length == 0)
                action(null);
            else
            {
                // This throws when the calling thread has no synchronization context, so callers
                // need one, such as a UI thread.
                var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
                Task.Factory.ContinueWhenAll(pending,
                    action, CancellationToken.None, TaskContinuationOptions.None, scheduler);
            }
        }
    }
}
