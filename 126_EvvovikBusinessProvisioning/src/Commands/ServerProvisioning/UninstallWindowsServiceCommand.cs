/*
 * Names a Windows service to uninstall and the timeout in seconds for doing so, through
 * IUninstallWindowsService. ReinstallWindowsServiceCommand carries the same two values.
 */
using VelnoLin.Business.Provisioning.Contracts;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepDeleteWindowsServiceDescription))]
    public class UninstallWindowsServiceCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IUninstallWindowsService
    {
        public string ServiceName { get; set; }

        public int ServiceUninstallTimeOutInSec { get; set; }
    }
}
