using System;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Business.Provisioning.StateData;
using VelnoLin.Business.Provisioning.WizardEngine;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    /// <summary>
    /// Asks what the station and its server hold before the client wizard starts.
    /// </summary>
    public class RetrieveClientPrerequisitesRequest : TransitionRequest
    {
        /// <summary>
        /// Several int ports sit side by side, so swapping two of them still compiles. The server
        /// request lists ServiceUriPort and AppServiceUriSslPort in the opposite order, and also
        /// takes the RabbitMQ port before the name. Nothing is checked here.
        /// </summary>
        public RetrieveClientPrerequisitesRequest(
            IStateData stateData,
            WizardStepDescriptor wizardStep,
            Guid packageId,
            Guid versionId,
            Version targetS4Version,
            string stationName,
            string installLocation,
            int serviceUriSslPort,
            int serviceUriPort,
            int appServiceUriSslPort,
            int securedDataServicesPort,
            int highSecuredAppServicesPort,
            string rabbitMqServerName,
            int rabbitMqServicePort,
            DateTime wizardStartTimeStamp)
            : base(stateData, wizardStep)
        {
            PackageId = packageId;
            VersionId = versionId;
            TargetS4Version = targetS4Version;
            StationName = stationName;
            InstallLocation = installLocation;
            ServiceUriSslPort = serviceUriSslPort;
            ServiceUriPort = serviceUriPort;
            AppServiceUriSslPort = appServiceUriSslPort;
            SecuredDataServicesPort = securedDataServicesPort;
            HighSecuredAppServicesPort = highSecuredAppServicesPort;
            RabbitMqServerName = rabbitMqServerName;
            RabbitMqServicePort = rabbitMqServicePort;
            WizardStartTimeStamp = wizardStartTimeStamp;
        }

        public Guid PackageId { get; }

        public Guid VersionId { get; }

        public Version TargetS4Version { get; }

        public string StationName { get; }

        public string InstallLocation { get; }

        public int ServiceUriSslPort { get; }

        public int ServiceUriPort { get; }

        public int AppServiceUriSslPort { get; }

        public int SecuredDataServicesPort { get; }

        public int HighSecuredAppServicesPort { get; }

        public string RabbitMqServerName { get; }

        public int RabbitMqServicePort { get; }

        public DateTime WizardStartTimeStamp { get; }
    }

    /// <summary>
    /// What the station and its server hold before the client wizard starts. Null members mean
    /// "not found".
    /// </summary>
    public class RetrieveClientPrerequisitesResponseData : TransitionResponseData
    {
        /// <summary>
        /// Every member starts unset and is filled in later through the public setters.
        /// </summary>
        public RetrieveClientPrerequisitesResponseData(ITransitionRequest request)
            : base(request)
        {
        }

        public EnvironmentDescriptor EnvironmentDescriptor { get; set; }

        public string DataServicesRootUrl { get; set; }

        public MsiProduct InstalledXg { get; set; }

        public MsiProduct InstalledS4 { get; set; }

        /// <summary>
        /// This is nullable so that "no earlier installation found" can be told apart from any real
        /// id.
        /// </summary>
        public Guid? PreviouslyInstalledS4 { get; set; }

        public ProvisioningJobDescriptor ServerProvisioningJobDescriptor { get; set; }

        public ProvisioningJobDescriptor ClientProvisioningJobDescriptor { get; set; }

        /// <summary>
        /// This is nullable so that "no status found" differs from the enum's default value.
        /// </summary>
        public MigrationStatus? MigrationStatus { get; set; }
    }

    /// <summary>
    /// What the station holds before the client uninstall wizard starts: the client prerequisites
    /// (the installed product, the client's and the server's provisioning records).
    /// </summary>
    public class RetrieveClientUninstallPrerequisitesResponseData : RetrieveClientPrerequisitesResponseData
    {
        /// <summary>
        /// Adds no members; only the type differs from its base class.
        /// </summary>
        public RetrieveClientUninstallPrerequisitesResponseData(ITransitionRequest request)
            : base(request)
        {
        }
    }
}
