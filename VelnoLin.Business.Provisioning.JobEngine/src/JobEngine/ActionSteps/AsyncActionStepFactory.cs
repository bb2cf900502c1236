using System;

namespace VelnoLin.Business.Provisioning.JobEngine.ActionSteps
{
    /// <summary>
    /// Turns registered prototypes into executable steps, all bound to one execution context.
    /// </summary>
    public class AsyncActionStepFactory<TActionStepExecutionContext>
    {
        private readonly TActionStepExecutionContext _executionContext;

        public AsyncActionStepFactory(TActionStepExecutionContext executionContext)
        {
            _executionContext = executionContext;
        }

        public AsyncActionStep CreateAsyncActionStep(ActionStepPrototype<TActionStepExecutionContext> prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException(nameof(prototype));
            }

            // Copied into a local so that the lambdas capture the context value, not this factory.
            var executionContext = _executionContext;
            return new AsyncActionStep(
                prototype.Descriptor,
                prototype.Messages,
                () => prototype.StepFactory(executionContext),
                () =>
                {
                    // The selector runs when the step runs, not when it is created, so it sees the
                    // context as it is at that time. A null request builder fails only then, with
                    // the step's key in the message.
                    var buildRequest = prototype.RequestSelector(executionContext);
                    if (buildRequest == null)
                    {
                        throw new InvalidOperationException($"Action step '{prototype.Descriptor.Key}' has no request.");
                    }

                    return buildRequest();
                });
        }
    }
}
