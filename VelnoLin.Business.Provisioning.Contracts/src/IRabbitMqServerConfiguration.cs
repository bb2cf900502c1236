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
    /// Describes the RabbitMQ server configuration to write.
    /// </summary>
    public interface IRabbitMqServerConfiguration
    {
        string ErlangHomeDirectory { get; }

        string AdvancedConfigFileFullName { get; }

        string ServerHostName { get; }

        int ServicePort { get; }

        /// <summary>
        /// The CA certificate, server certificate and server key are three separate files, each
        /// given by full path.
        /// </summary>
        string CaCertificateFileFullName { get; }

        string ServerCertificateFileFullName { get; }

        string ServerKeyFileFullName { get; }

        string VirtualHost { get; }

        string User { get; }

        string Password { get; }

        /// <summary>
        /// In seconds; for example, 30 allows half a minute for the service restart.
        /// </summary>
        int ServiceRestartTimeOutInSeconds { get; }
    }
}
