using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine.TransitionSteps
{
    /// <summary>
    /// A check run between wizard pages (validation, retrieving prerequisites).
    /// </summary>
    public interface ITransitionStep
    {
        IResponse<TransitionResponseData> Execute(ITransitionRequest request);
    }
}
