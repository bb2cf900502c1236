/*
 * Property bag for setting a local SQL Server instance to a given TCP port, with the server and
 * instance names and a restart timeout in seconds. Unset numbers default to 0.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.SqlServerOnlyProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepLocalSqlServerInstanceTcpPortAdjustmentDescription))]
    public class SqlServerLocalInstanceTcpPortAdjustmentCommand : ICommand, ILocalSqlServerInstanceTcpPortAdjustment
    {
        public string SqlServerName { get; set; }
        public string SqlServerInstanceName { get; set; }
        public int SqlServerTcpPort { get; set; }
        public int RestartSqlServerInstanceTimeoutInSeconds { get; set; }
    }
}
