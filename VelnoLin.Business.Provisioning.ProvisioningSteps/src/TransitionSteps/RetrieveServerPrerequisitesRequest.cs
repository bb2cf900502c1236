using System;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Business.Provisioning.StateData;
using VelnoLin.Business.Provisioning.WizardEngine;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    /// <summary>
    /// Asks what the server holds before the server wizard starts: installed products, the
    /// existing provisioning record, the environment, the migration status and the setup source.
    /// </summary>
    public class RetrieveServerPrerequisitesRequest : TransitionRequest
    {
        /// <summary>
        /// The many ints and strings side by side mean a swapped argument still compiles. Here
        /// AppServiceUriSslPort comes before ServiceUriPort, and the RabbitMQ port comes before the
        /// name, which is the reverse of the client request. No value is checked.
        /// </summary>
        public RetrieveServerPrerequisitesRequest(
            IStateData stateData,
            WizardStepDescriptor wizardStep,
            string dataServicesRootUrl,
            Guid packageId,
            Guid versionId,
            Version targetS4Version,
            string installLocation,
            int sqlServerInstancePort,
            int serviceUriSslPort,
            int appServiceUriSslPort,
            int serviceUriPort,
            int securedDataServicesPort,
            int highSecuredAppServicesPort,
            int rabbitMqServicePort,
            string rabbitMqServerName,
            DatabaseDescriptor prerequisitesDatabaseDescriptor,
            string windowsServiceName,
            string xgSqlServerInstanceAdminLogin,
            string xgSqlServerInstanceAdminPassword,
            DateTime wizardStartTimeStamp,
            MediaShare mediaShare,
            MediaShare secureMediaShare)
            : base(stateData, wizardStep)
        {
            // Unlike the client request, this takes the data services root url directly and has no
            // station name.
            DataServicesRootUrl = dataServicesRootUrl;
            PackageId = packageId;
            VersionId = versionId;
            TargetS4Version = targetS4Version;
            InstallLocation = installLocation;
            SqlServerInstancePort = sqlServerInstancePort;
            ServiceUriSslPort = serviceUriSslPort;
            AppServiceUriSslPort = appServiceUriSslPort;
            ServiceUriPort = serviceUriPort;
            SecuredDataServicesPort = securedDataServicesPort;
            HighSecuredAppServicesPort = highSecuredAppServicesPort;
            RabbitMqServicePort = rabbitMqServicePort;
            RabbitMqServerName = rabbitMqServerName;
            PrerequisitesDatabaseDescriptor = prerequisitesDatabaseDescriptor;
            WindowsServiceName = windowsServiceName;
            XgSqlServerInstanceAdminLogin = xgSqlServerInstanceAdminLogin;
            XgSqlServerInstanceAdminPassword = xgSqlServerInstanceAdminPassword;
            WizardStartTimeStamp = wizardStartTimeStamp;
            MediaShare = mediaShare;
            SecureMediaShare = secureMediaShare;
        }

        public string DataServicesRootUrl { get; }

        public Guid PackageId { get; }

        public Guid VersionId { get; }

        public Version TargetS4Version { get; }

        public string InstallLocation { get; }

        public int SqlServerInstancePort { get; }

        public int ServiceUriSslPort { get; }

        public int AppServiceUriSslPort { get; }

        public int ServiceUriPort { get; }

        public int SecuredDataServicesPort { get; }

        public int HighSecuredAppServicesPort { get; }

        public int RabbitMqServicePort { get; }

        public string RabbitMqServerName { get; }

        public DatabaseDescriptor PrerequisitesDatabaseDescriptor { get; }

        public string WindowsServiceName { get; }

        public string XgSqlServerInstanceAdminLogin { get; }

        public string XgSqlServerInstanceAdminPassword { get; }

        public DateTime WizardStartTimeStamp { get; }

        /// <summary>
        /// Two separate shares are kept; this class does not decide which one a step uses.
        /// </summary>
        public MediaShare MediaShare { get; }

        public MediaShare SecureMediaShare { get; }
    }
}
