/*
 * Carries a provisioning job descriptor together with the SQL Server host, port, user name and
 * password for the persist-server-job-data step. It shares that step's description resource with
 * PersistServerJobDataCommand but implements no provisioning contract and holds SQL Server login
 * details instead of a data services URL.
 */
using VelnoLin.Services.ProvisioningService.Contracts;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepPersistServerJobDataDescription))]
    public class PersistIntermediateServerJobDataCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand
    {
        public string SqlServerHostName { get; set; }

        public int SqlServerPort { get; set; }

        public string SqlServerUserName { get; set; }

        public string SqlServerUserPassword { get; set; }

        public ProvisioningJobDescriptor ProvisioningJobDescriptor { get; set; }
    }
}
