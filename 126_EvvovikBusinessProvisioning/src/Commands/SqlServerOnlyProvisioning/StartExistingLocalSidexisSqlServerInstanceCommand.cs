/*
 * Holds only the start timeout, in seconds, for starting an existing local SQL Server instance. If
 * it is not set, it is 0.
 */
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.SqlServerOnlyProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepStartExistingLocalSidexisSqlInstanceDescription))]
    public class StartExistingLocalSidexisSqlServerInstanceCommand : ICommand
    {
        public int StartTimeOutInSec { get; set; }
    }
}
