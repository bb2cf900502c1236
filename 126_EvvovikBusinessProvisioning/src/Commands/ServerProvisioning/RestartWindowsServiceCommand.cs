/*
 * Names a Windows service to restart, together with a wait period, through IRestartWindowsService.
 * Unlike the seconds-suffixed timeouts on the other service commands, this property does not state
 * its unit.
 */
using VelnoLin.Business.Provisioning.Contracts;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepRestartWindowsServiceDescription))]
    public class RestartWindowsServiceCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IRestartWindowsService
    {
        public string ServiceName { get; set; }

        public int WaitPeriod { get; set; }
    }
}
