/*
 * Query for a single client ProvisioningJobDescriptor from a database, identified by package and
 * version with an optional previous version. It also carries a Hibernate configuration path, a SQL
 * server name and an optional instance port.
 */
using System;
using VelnoLin.Fundamentals.Contracts.QueryProcessing;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace Evvovik.Business.Provisioning.Queries
{
    public class TryGetClientProvisioningJobDescriptorFromDbQuery : IQuery<ProvisioningJobDescriptor>
    {
        public Guid PackageId { get; set; }
        public Guid VersionId { get; set; }
        public Guid? PreviousS4VersionId { get; set; }
        public string HibernateConfigPath { get; set; }
        public string SqlServerName { get; set; }
        public int? SqlInstancePort { get; set; }
    }
}
