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
    /// Describes the values written into the client configuration files.
    /// </summary>
    public interface IAdjustClientConfigurationFiles
    {
        /// <summary>
        /// Ports below are plain ints. No range is enforced here, so any check on them belongs to
        /// implementers or consumers.
        /// </summary>
        UserCredentials ImpersonationUserCredentials { get; }

        int AppServiceSslPort { get; }

        string ClientMachineName { get; }

        MediaShare MediaShare { get; }

        MediaShare SecureMediaShare { get; }

        /// <summary>
        /// As a System.Version this holds up to four parts, major.minor.build.revision, for example
        /// 4.3.0.12.
        /// </summary>
        Version CurrentS4Version { get; }

        int HighSecuredAppServicesPort { get; }

        string InstallLocation { get; }

        string SidexisServerName { get; }

        int NonSslPort { get; }

        string RabbitMqServerName { get; }

        int RabbitMqServicePort { get; }

        int SecuredDataServicesPort { get; }

        int SslPort { get; }

        /// <summary>
        /// DateTime carries no offset, so whether this is local or UTC depends on the Kind of the
        /// value supplied.
        /// </summary>
        DateTime WizardStartTimeStamp { get; }
    }
}
