/*
 * Names a Windows service and a stop timeout in seconds. The command implements nothing beyond
 * ICommand.
 */
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepStopWindowsServiceDescription))]
    public class StopSidexisServiceSafelyCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand
    {
        public string ServiceName { get; set; }

        public int StopTimeOutInSeconds { get; set; }
    }
}
