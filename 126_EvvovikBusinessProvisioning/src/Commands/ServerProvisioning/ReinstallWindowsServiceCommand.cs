/*
 * Describes a Windows service to reinstall through IReInstallWindowsService. It holds the
 * service's name, display name and executable, the account and password it runs as, URL and SQL
 * Server settings, an uninstall timeout, and a restart descriptor.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Advanced.WindowsServiceManagement;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepWindowsServiceDescription))]
    public class ReinstallWindowsServiceCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IReInstallWindowsService
    {
        public string ServiceName { get; set; }

        public string Executable { get; set; }

        public string User { get; set; }

        public string Password { get; set; }

        public string RootUrl { get; set; }

        public string SqlServer { get; set; }

        public string SqlServerInstanceName { get; set; }

        /// <summary>
        /// The timeout is in seconds and is 0 unless set; UninstallWindowsServiceCommand carries
        /// the same setting.
        /// </summary>
        public int ServiceUninstallTimeOutInSec { get; set; }

        public string DisplayName { get; set; }

        public ServiceRestartDescriptor ServiceRestartDescriptor { get; set; }
    }
}
