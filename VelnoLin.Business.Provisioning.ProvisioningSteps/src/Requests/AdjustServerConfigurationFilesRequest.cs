using System;
using VelnoLin.Business.Provisioning.Model;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// The values the server's configuration files of the install location are adjusted to:
    /// shares, versions, ports and the RabbitMQ server.
    /// </summary>
    public class AdjustServerConfigurationFilesRequest
    {
        /// <summary>
        /// The values are stored as given. Nothing is checked, so null shares, a null version or
        /// ports out of range pass through unchanged.
        /// </summary>
        public AdjustServerConfigurationFilesRequest(
            string installLocation,
            MediaShare mediaShare,
            Version currentS4Version,
            DateTime wizardStartTimeStamp,
            int databasePort,
            int sslPort,
            int appServiceSslPort,
            int nonSslPort,
            int securedDataServicesPort,
            string rabbitMqServerName,
            int rabbitMqServicePort,
            int highSecuredAppServicesPort,
            MediaShare secureMediaShare)
        {
            InstallLocation = installLocation;
            MediaShare = mediaShare;
            CurrentS4Version = currentS4Version;
            WizardStartTimeStamp = wizardStartTimeStamp;
            DatabasePort = databasePort;
            SslPort = sslPort;
            AppServiceSslPort = appServiceSslPort;
            NonSslPort = nonSslPort;
            SecuredDataServicesPort = securedDataServicesPort;
            RabbitMqServerName = rabbitMqServerName;
            RabbitMqServicePort = rabbitMqServicePort;
            HighSecuredAppServicesPort = highSecuredAppServicesPort;
            SecureMediaShare = secureMediaShare;
        }

        public string InstallLocation { get; }

        public MediaShare MediaShare { get; }

        public Version CurrentS4Version { get; }

        public DateTime WizardStartTimeStamp { get; }

        public int DatabasePort { get; }

        public int SslPort { get; }

        public int AppServiceSslPort { get; }

        public int NonSslPort { get; }

        public int SecuredDataServicesPort { get; }

        public string RabbitMqServerName { get; }

        public int RabbitMqServicePort { get; }

        public int HighSecuredAppServicesPort { get; }

        public MediaShare SecureMediaShare { get; }
    }
}
