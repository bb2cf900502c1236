using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Blocking waits on tasks that hand a failure on as the task's own exception instead of an
    /// <see cref="AggregateException"/>.
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>Waits for the task; a fault is rethrown as its first inner exception, a cancellation as <see cref="OperationCanceledException"/>.</summary>
        public static void WaitAndUnwrapException(this Task task)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            task.GetAwaiter().GetResult();
        }

        /// <summary>Waits for the task and returns its result; failures as in <see cref="WaitAndUnwrapException(Task)"/>.</summary>
        public static TResult WaitAndUnwrapException<TResult>(this Task<TResult> task)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            return task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Waits at most <paramref name="millisecondsTimeout"/> ms (<see cref="Timeout.Infinite"/> for no limit);
        /// throws <see cref="TimeoutException"/> when the task has not finished by then and
        /// <see cref="OperationCanceledException"/> when <paramref name="cancellationToken"/> is cancelled first.
        /// </summary>
        public static void WaitAndUnwrapException(this Task task, int millisecondsTimeout, CancellationToken cancellationToken)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            bool completed;
            try
            {
                completed = task.Wait(millisecondsTimeout, cancellationToken);
            }
            catch (AggregateException aggregate) when (aggregate.InnerExceptions.Count > 0)
            {
                ExceptionDispatchInfo.Capture(aggregate.InnerExceptions[0]).Throw();
                throw;
            }

            if (!completed)
            {
                throw new TimeoutException($"The task did not complete within {millisecondsTimeout} ms.");
            }
        }

        /// <summary>Waits for the task, observing <paramref name="cancellationToken"/>; failures as in <see cref="WaitAndUnwrapException(Task)"/>.</summary>
        public static void WaitAndUnwrapException(this Task task, CancellationToken cancellationToken)
        {
            WaitAndUnwrapException(task, Timeout.Infinite, cancellationToken);
        }
    

        /// <summary>
        /// Lets a task run without being awaited while its failure is still observed: the returned
        /// task completes when <paramref name="task"/> ends and never faults; a failure is written to
        /// the trace instead of surfacing later as an unobserved task exception.
        /// <paramref name="continueOnCapturedContext"/> is passed to the inner await.
        /// </summary>
        public static async Task RunObserved(this Task task, bool continueOnCapturedContext = true)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            try
            {
                await task.ConfigureAwait(continueOnCapturedContext);
            }
            catch (OperationCanceledException)
            {
                // A cancelled task is no failure.
            }
            catch (Exception exception)
            {
                System.Diagnostics.Trace.TraceError("Unobserved task failed: " + exception);
            }
        }
    }
}
