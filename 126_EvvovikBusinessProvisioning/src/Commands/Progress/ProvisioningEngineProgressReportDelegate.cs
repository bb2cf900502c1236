/*
 * Progress reporting for the provisioning engine: four lifecycle states and a callback that
 * receives a percentage, one of those states and a localized message.
 */
namespace Evvovik.Business.Provisioning.Commands.Progress
{
    public enum ProvisioningEngineExecutionProgressType
    {
        Started,
        SuccessfullyDone,
        Failed,
        Aborted
    }

    public delegate void ProvisioningEngineProgressReportDelegate(
        double progressInPercent,
        ProvisioningEngineExecutionProgressType provisioningEngineExecutionProgressType,
        string localizedProgressMessage);
}
