using System;
using System.Collections.Generic;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Collects the checks that may veto leaving the workflow step <typeparamref name="T"/>.
    /// The checks are held weakly, so a registering component keeps its delegate alive itself and
    /// a collected component no longer takes part.
    /// </summary>
    public class WorkflowStepTerminationInterruptorBase<T> : IWorkflowStepTerminationInterruptor<T> where T : IWorkflowStep
    {
        private readonly object _sync = new object();
        private readonly List<WeakReference<Func<bool>>> _canTerminateChecks = new List<WeakReference<Func<bool>>>();

        /// <inheritdoc />
        public void RegisterInterruptor(Func<bool> canTerminate)
        {
            if (canTerminate == null)
            {
                throw new ArgumentNullException(nameof(canTerminate));
            }

            lock (_sync)
            {
                _canTerminateChecks.Add(new WeakReference<Func<bool>>(canTerminate));
            }
        }

        /// <summary>
        /// True when every registered check that is still alive allows termination (also when none
        /// is registered).
        /// </summary>
        public bool CanTerminate()
        {
            var checks = new List<Func<bool>>();
            lock (_sync)
            {
                _canTerminateChecks.RemoveAll(reference => !reference.TryGetTarget(out _));
                foreach (var reference in _canTerminateChecks)
                {
                    if (reference.TryGetTarget(out var check))
                    {
                        checks.Add(check);
                    }
                }
            }

            // Evaluated outside the lock, so a check may register further checks.
            foreach (var check in checks)
            {
                if (!check())
                {
                    return false;
                }
            }

            return true;
        }
    }
}
