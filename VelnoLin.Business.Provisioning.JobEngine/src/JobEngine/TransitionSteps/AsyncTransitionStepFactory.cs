using System;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine.TransitionSteps
{
    public static class AsyncTransitionStepFactory
    {
        /// <summary>
        /// Builds a new step instance from the prototype and binds it to the request and the
        /// notifications of this one run.
        /// </summary>
        public static AsyncTransitionStep CreateAsyncTransitionStep(
            TransitionStepPrototype prototype,
            Func<ITransitionRequest> acquireRequest,
            Action<JobStepDescriptor> notifyWhenStarting,
            Action<JobStepDescriptor, IResponse<TransitionResponseData>> notifyWhenDone)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException(nameof(prototype));
            }

            return new AsyncTransitionStep(prototype.Descriptor, prototype.CreateStep(), acquireRequest, notifyWhenStarting, notifyWhenDone);
        }
    }
}
