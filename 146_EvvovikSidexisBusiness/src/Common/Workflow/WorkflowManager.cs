using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Sidexis.Business.Common.Workflow
{
    /// <summary>
    /// Responsible for managing the active workflow steps.
    /// </summary>
    public class WorkflowManager : IWorkflowManager
    {
        private readonly Func<IEnumerable<IWorkflowStep>> _workflowSteps;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly List<IWorkflowStep> _performsInProgress;
        private readonly ILogger _logger;

        private IWorkflowStep _activeWorkflowStep;
        private IWorkflowStep _previousWorkflowStep;

        private bool _workflowEnabled;

        /// <summary>
        /// Creates a new instance of <see cref="WorkflowManager"/>.
        /// </summary>
        /// <param name="workflowSteps">The workflow step provider.</param>
        public WorkflowManager(Func<IEnumerable<IWorkflowStep>> workflowSteps, IUIDispatcherContext dispatcherContext, ILoggerService logSvc)
        {
            _workflowSteps = workflowSteps;
            _dispatcherContext = dispatcherContext;
            _logger = logSvc.GetLogger(GetType());

            // The workflow starts enabled. No EnableWorkflowChanged is raised for this initial
            // state.
            _workflowEnabled = true;

            _performsInProgress = new List<IWorkflowStep>();
        }

        /// <summary>
        /// This event is raised when the status of <see cref="IsWorkflowEnabled"/> changes.
        /// </summary>
        public event Action<bool> EnableWorkflowChanged;

        /// <summary>
        /// This event is raised when workflow step becomes active (in other words: the view model of this workflow step becomes 
        /// the content control's content).
        /// </summary>
        public event Action<ActiveWorkflowChangedEventArgs> ActiveWorkflowChanged;

        /// <summary>
        /// Raised when the property <see cref="IWorkflowStep.CanPerform"/> of any workflow step changes.
        /// </summary>
        public event Action<object, CanPerformWorkflowChangedEventArgs> CanPerformWorkflowStepChanged;

        public event Action<object, WorkflowStepAddedEventArgs> WorkflowStepAdded;

        /// <summary>
        /// Gets the active workflow step or <code>null</code>.
        /// </summary>
        public IWorkflowStep ActiveWorkflowStep => _activeWorkflowStep;

        /// <summary>
        /// Gets the workflow step that was active previously or <code>null</code>.
        /// </summary>
        public IWorkflowStep PreviousWorkflowStep => _previousWorkflowStep;

        /// <summary>
        /// Gets a value that indicates whether the workflow is enabled or disabled.
        /// </summary>
        public virtual bool IsWorkflowEnabled => _workflowEnabled;

       public void SubscribeForWorkflowStepEvents()
       {
           // Only the steps the provider returns at this moment are subscribed. Calling this twice
           // attaches the handler twice, so each change would be reported twice.
           foreach (var step in _workflowSteps.Invoke())
           {
               step.CanPerformChanged += Step_CanPerformChanged;
           }
       }

        /// <summary>
        /// Tries to retrieve the workflow step of the specified type. If no step of the specified type exists, <code>null</code> is returned.
        /// </summary>
        public TWorkflowStep TryRetrieveWorkflowStep<TWorkflowStep>()
            where TWorkflowStep : IWorkflowStep
        {
            // SingleOrDefault throws if more than one registered step is of this type. It also
            // re-invokes the provider on every call.
            return _workflowSteps.Invoke().OfType<TWorkflowStep>().SingleOrDefault();
        }

        /// <summary>
        /// Gets a value that indicates whether the step can be performed with the specified input.
        /// </summary>
        /// <typeparam name="TStep">The workflow step type.</typeparam>
        /// <typeparam name="TPayload">The payload type required to perform the step.</typeparam>
        /// <param name="input">The payload.</param>
        /// <returns>true, if the step can be performed; otherwise false.</returns>
        /// <exception cref="OwsInvalidOperationException">Thrown if no step of type <c>TStep</c> is registered.</exception>
        public bool CanPerformWorkflowStep<TStep, TPayload>(TPayload input)
            where TStep : IWorkflowStep<TPayload>
        {
            TStep step = RetrieveWorkflowStep<TStep>();

            return DoCanPerformWorkflowStep(step, () => step.CanPerform(input));
        }

        /// <summary>
        /// Performs the step of type <c>TStep</c> with the specified input.
        /// </summary>
        /// <typeparam name="TStep">The workflow step type.</typeparam>
        /// <typeparam name="TPayload">The payload type required to perform the step.</typeparam>
        /// <param name="input">The payload.</param>
        /// <exception cref="OwsInvalidOperationException">Thrown if no step of type <c>TStep</c> is registered.</exception>
        public void PerformWorkflowStep<TStep, TPayload>(TPayload input)
            where TStep : IWorkflowStep<TPayload>
        {
            TStep step = RetrieveWorkflowStep<TStep>();

            DoPerformWorkflowStep(step, () => step.CanPerform(input), () => step.Perform(input));
        }

        public bool CanPerformWorkflowStep<TStep>()
            where TStep : IWorkflowStep
        {
            TStep step = RetrieveWorkflowStep<TStep>();

            return DoCanPerformWorkflowStep(step, step.CanPerform);
        }

        public void PerformWorkflowStep<TStep>()
            where TStep : IWorkflowStep
        {
            TStep step = RetrieveWorkflowStep<TStep>();

            DoPerformWorkflowStep(step, step.CanPerform, step.Perform);
        }

        /// <summary>
        /// Enables the workflow.
        /// </summary>
        public void EnableWorkflow()
        {
            // The event is raised even when the workflow was already enabled.
            _workflowEnabled = true;
            NotifyEnableWorkflowChanged(_workflowEnabled);
        }

        /// <summary>
        /// Disables the workflow.
        /// </summary>
        public void DisableWorkflow()
        {
            // The event is raised even when the workflow was already disabled. While disabled,
            // DoCanPerformWorkflowStep reports false for every step.
            _workflowEnabled = false;
            NotifyEnableWorkflowChanged(_workflowEnabled);
        }

        public void AddWorkflowStep(IWorkflowStep step)
        {
            // Steps added here are not subscribed through SubscribeForWorkflowStepEvents, so that
            // method should not also be called for them.
            step.CanPerformChanged += Step_CanPerformChanged;
            RaiseWorkflowStepAdded(step);
        }

        /// <summary>
        /// Raises the <see cref="CanPerformWorkflowStepChanged"/> event.
        /// </summary>
        protected void RaiseCanPerformWorkflowStepChanged(IWorkflowStep step)
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave it null.
            var eventHandler = CanPerformWorkflowStepChanged;

            if (eventHandler == null)
            {
                return;
            }

            eventHandler(this, new CanPerformWorkflowChangedEventArgs(step));
        }

        /// <summary>
        /// Returns the registered <see cref="IWorkflowStep"/> instance of the specified type. Throws an exception if no step
        /// of that type is registered.
        /// </summary>
        /// <typeparam name="TWorkflowStep">The workflow step type.</typeparam>
        /// <exception cref="OwsInvalidOperationException">Thrown if no step of type <c>TWorkflowStep</c> is registered.</exception>
        /// <returns>The <see cref="IWorkflowStep" />.</returns>
        private TWorkflowStep RetrieveWorkflowStep<TWorkflowStep>()
            where TWorkflowStep : IWorkflowStep
        {
            TWorkflowStep step = TryRetrieveWorkflowStep<TWorkflowStep>();

            if (step == null)
            {
                throw new OwsInvalidOperationException("The step of type " + typeof(TWorkflowStep).Name + " is not registered.");
            }

            return step;
        }

        private void Step_CanPerformChanged(object sender, EventArgs args)
        {
            // The sender must be an IWorkflowStep; any other sender throws InvalidCastException.
            var step = (IWorkflowStep)sender;

            RaiseCanPerformWorkflowStepChanged(step);
        }

        /// <summary>
        /// Workflow steps may only perform (change) while the workflow is enabled and the active step allows it.
        /// </summary>
        private bool AllowsStepChange()
        {
            return _workflowEnabled && (_activeWorkflowStep == null || _activeWorkflowStep.CanTerminate());
        }

        private bool DoCanPerformWorkflowStep(IWorkflowStep step, Func<bool> canPerform)
        {
            // The result stays false unless every check inside the dispatched block passes.
            bool result = false;
            _dispatcherContext.Invoke(() =>
            {
                if (!AllowsStepChange())
                {
                    return;
                }

                // This blocks recursion such as a step's CanPerform asking whether the same step
                // can perform. Without it, the calls would loop until the stack overflows.
                if (_performsInProgress.Contains(step))
                {
                    // avoid calls in stack (e.g. Step.HasXorY -> PerformWorkflowStep<Change?>(...your input...) -> result leads to endless stack call 
                    _logger.Debug("Cannot perform workflow step " + step.GetType().Name + " because it is currently in progress.");

                    return;
                }

                result = canPerform();
            });

            return result;
        }

        private void DoPerformWorkflowStep(IWorkflowStep step, Func<bool> canPerform, Action invokeOnNavigated)
        {
            // Perform workflow step
            _dispatcherContext.Invoke(() =>
            {
                if (!AllowsStepChange() || !canPerform())
                {
                    // The enabled flag, the active step's CanTerminate and the step's own
                    // CanPerform are all consulted here, as in DoCanPerformWorkflowStep.
                    _logger.Warn("Cannot perform workflow step " + step + ". Active workflow step: " + (_activeWorkflowStep != null ? _activeWorkflowStep.ToString() : "-"));
                    return;
                }

                // A step that is already performing cannot re-enter through a nested call to this
                // method; that is treated as an error, whereas the can-perform query just returns
                // false.
                if (_performsInProgress.Contains(step))
                {
                    throw new CannotPerformWorkflowStepException("The workflow step " + step.GetType().FullName + " is already performing and cannot perform twice.");
                }

                try
                {
                    // The step is marked as in progress first, so any can-perform query for it
                    // made while it runs returns false.
                    _performsInProgress.Add(step);

                    _logger.Debug("Perform workflow step " + step.GetType().Name + ".");

                    // The outgoing step is told it has ended before the active and previous
                    // references are moved.
                    _activeWorkflowStep?.OnTerminated();

                    // The previous step must be set before the active step is overwritten,
                    // otherwise both would point to the new step.
                    _previousWorkflowStep = _activeWorkflowStep;
                    _activeWorkflowStep = step;

                    // Listeners see the new active step before the step's Perform runs, so the
                    // step's view is already shown when it navigates.
                    ActiveWorkflowChanged?.Invoke(new ActiveWorkflowChangedEventArgs(_previousWorkflowStep, _activeWorkflowStep));
                    invokeOnNavigated();
                }
                finally
                {
                    // This runs even when Perform or a listener throws, so the step never stays
                    // marked as in progress.
                    _performsInProgress.Remove(step);

                    _logger.Debug("Finished workflow step " + step.GetType().Name + ".");

                    // The step's availability may differ now that it is no longer in progress, so
                    // listeners are told to re-query it.
                    RaiseCanPerformWorkflowStepChanged(step);
                }
            });
        }

        /// <summary>
        /// Raises the <see cref="EnableWorkflowChanged"/> event.
        /// </summary>
        /// <param name="enabled">If true the workflow is enabled; otherwise false.</param>
        private void NotifyEnableWorkflowChanged(bool enabled)
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave it null.
            var handler = EnableWorkflowChanged;

            if (handler == null)
            {
                return;
            }

            // Unlike the other notifications, this one is routed through the dispatcher, so
            // callers on any thread reach UI listeners on the dispatcher.
            _dispatcherContext.Invoke(() => handler(enabled));
        }

        private void RaiseWorkflowStepAdded(IWorkflowStep step)
        {
            var handler = WorkflowStepAdded;

            if (handler == null)
            {
                return;
            }

            handler(this, new WorkflowStepAddedEventArgs(step));
        }
    }
}
