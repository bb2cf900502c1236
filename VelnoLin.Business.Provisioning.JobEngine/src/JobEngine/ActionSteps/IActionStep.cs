using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine.ActionSteps
{
    /// <summary>
    /// One step of a provisioning job (creating a database, a share, a service ...). It gets its
    /// request when the job runs.
    /// </summary>
    public interface IActionStep
    {
        IResponse Execute(object request);
    }
}
