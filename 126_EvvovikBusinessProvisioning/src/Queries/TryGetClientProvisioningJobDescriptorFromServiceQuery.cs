/*
 * Input for TryGetClientProvisioningJobDescriptorFromServiceQueryHandler: package and version ids,
 * an optional previous version id used as a fallback, and the provisioning service's server name
 * and port.
 */
using System;
using VelnoLin.Fundamentals.Contracts.QueryProcessing;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace Evvovik.Business.Provisioning.Queries
{
    public class TryGetClientProvisioningJobDescriptorFromServiceQuery : IQuery<ProvisioningJobDescriptor>
    {
        public Guid PackageId { get; set; }
        public Guid VersionId { get; set; }
        public Guid? PreviousS4VersionId { get; set; }
        public string ServerName { get; set; }
        public int ServicePort { get; set; }
    }
}
