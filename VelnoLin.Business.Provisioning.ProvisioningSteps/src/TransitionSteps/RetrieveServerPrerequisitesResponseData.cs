using System;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    /// <summary>
    /// What the server holds before the server wizard starts. Null members mean "not found".
    /// </summary>
    public class RetrieveServerPrerequisitesResponseData : TransitionResponseData
    {
        public RetrieveServerPrerequisitesResponseData(ITransitionRequest request)
            : base(request)
        {
        }

        public EnvironmentDescriptor EnvironmentDescriptor { get; set; }

        /// <summary>
        /// The SQL Server instance detected on the machine, used when no environment names one.
        /// </summary>
        public DatabaseDescriptor FallbackServerInstanceDescriptor { get; set; }

        public MsiProduct InstalledXg { get; set; }

        public MsiProduct InstalledS4 { get; set; }

        /// <summary>
        /// The version id of the previously installed version; null when none was installed.
        /// </summary>
        public Guid? PreviouslyInstalledS4 { get; set; }

        public ProvisioningJobDescriptor ServerProvisioningJobDescriptor { get; set; }

        public MigrationStatus? MigrationStatus { get; set; }

        public string ServerSetupSource { get; set; }

        public string MasterDataPathXg { get; set; }

        public IOdbcDatasource XgOdbcDescriptor { get; set; }
    }

    /// <summary>
    /// What the server holds before the server uninstall wizard starts.
    /// </summary>
    public class UninstallServerPrerequisitesResponseData : TransitionResponseData
    {
        public UninstallServerPrerequisitesResponseData(ITransitionRequest request)
            : base(request)
        {
        }

        public EnvironmentDescriptor EnvironmentDescriptor { get; set; }

        public MsiProduct InstalledS4 { get; set; }

        public ProvisioningJobDescriptor ServerProvisioningJobDescriptor { get; set; }
    }
}
