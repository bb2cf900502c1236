/*
 * Builds transition steps by key from a transition step registrar and returns their UI
 * descriptors. Each call looks up the prototype again and builds a new step through the static
 * factory.
 */
using System;
using VelnoLin.Services.Core;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;

namespace Evvovik.Business.Provisioning.Transitions
{
    public class TransitionStepProvider : ITransitionStepProvider
    {
        private readonly TransitionStepRegistrar _transitionStepRegistrar;

        public TransitionStepProvider(TransitionStepRegistrar transitionStepRegistrar)
        {
            _transitionStepRegistrar = transitionStepRegistrar;
        }

        public AsyncTransitionStep ProvideTransitionStep(string key, Func<ITransitionRequest> acquireRequest, Action<JobStepDescriptor> notifyWhenStarting, Action<JobStepDescriptor, IResponse<TransitionResponseData>> notifyWhenDone)
        {
            var transitionStepPrototype = _transitionStepRegistrar.Get(key);

            // The request source and both notification callbacks are passed to the factory
            // unchanged; this class keeps no reference to them.
            var asyncTransitionStep =
                AsyncTransitionStepFactory.CreateAsyncTransitionStep(transitionStepPrototype, acquireRequest, notifyWhenStarting, notifyWhenDone);

            return asyncTransitionStep;
        }
        public JobStepUIDescriptor ProvideTransitionStepUiDescriptorFor(JobStepDescriptor descriptor)
        {
            // Looks up the prototype by the descriptor's Key only.
            return _transitionStepRegistrar.Get(descriptor.Key).GetUiDescriptor();
        }

    }
}
