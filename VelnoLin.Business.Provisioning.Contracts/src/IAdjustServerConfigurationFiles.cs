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
    /// Describes the values written into the server configuration files.
    /// </summary>
    public interface IAdjustServerConfigurationFiles
    {
        /// <summary>
        /// Ports are plain ints, and nothing here restricts them to the valid TCP range of 1 to
        /// 65535.
        /// </summary>
        int AppServiceSslPort { get; }

        /// <summary>
        /// As a System.Version this holds up to four parts, for example 4.3.0.12.
        /// </summary>
        Version CurrentS4Version { get; }

        int DatabasePort { get; }

        int HighSecuredAppServicesPort { get; }

        string InstallLocation { get; }

        MediaShare MediaShare { get; }

        int NonSslPort { get; }

        string RabbitMqServerName { get; }

        int RabbitMqServicePort { get; }

        int SecuredDataServicesPort { get; }

        MediaShare SecureMediaShare { get; }

        int SslPort { get; }

        DateTime WizardStartTimeStamp { get; }

        string SidexisServerName { get; }

        /// <summary>
        /// Nothing here ties the two connection strings to SqlServerName, so all three must be kept
        /// consistent by the implementer.
        /// </summary>
        string SqlServerName { get; }

        string SqlConnectionString { get; }

        string SqlAdminConnectionString { get; }

        UserCredentials ImpersonationUserCredentials { get; }
    }
}
