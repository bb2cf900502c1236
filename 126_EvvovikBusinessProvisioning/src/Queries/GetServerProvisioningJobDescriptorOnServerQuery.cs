/*
 * Query returning a sequence of ProvisioningJobDescriptor items for a package and version, with an
 * optional previous version id. It carries both a Hibernate configuration path and a server name
 * with a service port.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Fundamentals.Contracts.QueryProcessing;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace Evvovik.Business.Provisioning.Queries
{
    public class
        GetServerProvisioningJobDescriptorOnServerQuery : IQuery<IEnumerable<ProvisioningJobDescriptor>>
    {
        public Guid PackageId { get; set; }
        public Guid VersionId { get; set; }
        public Guid? PreviousS4VersionId { get; set; }
        public string HibernateConfigPath { get; set; }
        public string ServerName { get; set; }
        public int ServicePort { get; set; }
    }
}
