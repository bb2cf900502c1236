using System;
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Advanced.FirewallManagement;
using VelnoLin.Infrastructure.Advanced.WindowsServiceManagement;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace VelnoLin.Business.Provisioning.Contracts
{
    /// <summary>
    /// Describes the TCP port to set on a local SQL Server instance.
    /// </summary>
    public interface ILocalSqlServerInstanceTcpPortAdjustment
    {
        string SqlServerName { get; }

        string SqlServerInstanceName { get; }

        /// <summary>
        /// The valid TCP range is 1 to 65535, which the int type does not enforce.
        /// </summary>
        int SqlServerTcpPort { get; }

        /// <summary>
        /// In seconds; for example, 60 allows one minute for the instance restart.
        /// </summary>
        int RestartSqlServerInstanceTimeoutInSeconds { get; }
    }
}
