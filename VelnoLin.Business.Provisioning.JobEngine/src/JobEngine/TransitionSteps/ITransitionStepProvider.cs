using System;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine.TransitionSteps
{
    /// <summary>
    /// Hands the wizard the transition steps registered for it.
    /// </summary>
    public interface ITransitionStepProvider
    {
        AsyncTransitionStep ProvideTransitionStep(string key, Func<ITransitionRequest> acquireRequest, Action<JobStepDescriptor> notifyWhenStarting, Action<JobStepDescriptor, IResponse<TransitionResponseData>> notifyWhenDone);

        JobStepUIDescriptor ProvideTransitionStepUiDescriptorFor(JobStepDescriptor descriptor);
    }
}
