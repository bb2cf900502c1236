/*
 * Carries a provisioning job descriptor with the data services root URL and the package and
 * version IDs, exposed through IPersistJobData. PersistIntermediateServerJobDataCommand uses the
 * same step description but carries SQL Server login details instead of a URL and IDs.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Services.ProvisioningService.Contracts;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;
using System;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepPersistServerJobDataDescription))]
    public class PersistServerJobDataCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IPersistJobData
    {
        public String DataServicesRootUrl { get; set; }

        public Guid PackageId { get; set; }

        public ProvisioningJobDescriptor ProvisioningJobDescriptor { get; set; }

        public Guid VersionId { get; set; }
    }
}
