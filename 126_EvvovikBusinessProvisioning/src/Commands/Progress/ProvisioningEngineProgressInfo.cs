/*
 * Immutable carrier of one progress notification: the progress number, its event type and an
 * already localized message, all set once in the constructor without validation.
 */
namespace Evvovik.Business.Provisioning.Commands.Progress
{
    public class ProvisioningEngineProgressInfo
    {
        public ProvisioningEngineProgressInfo(int progress, ProvisioningEngineExecutionProgressType type,
            string localizedProgressMessage)
        {
            this.Progress = progress;
            Type = type;
            LocalizedProgressMessage = localizedProgressMessage;
        }

        public int Progress { get; }

        public ProvisioningEngineExecutionProgressType Type { get; }

        public string LocalizedProgressMessage { get; }
    }
}
