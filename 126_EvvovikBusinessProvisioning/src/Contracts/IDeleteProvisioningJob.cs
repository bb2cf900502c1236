/*
 * Data needed to delete a provisioning job. The server name, service port and database descriptors
 * can be set, while the package, version and job ids are read-only.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System;
using System.Collections.Generic;

namespace Evvovik.Business.Provisioning.Contracts
{
    public interface IDeleteProvisioningJob
    {
        string ServerName { get; set; }

        int ServicePort { get; set; }

        IEnumerable<DatabaseDescriptor> DatabaseDescriptors { get; set; }

        Guid PackageId { get; }

        Guid VersionId { get; }

        Guid ProvisioningJobId { get; }
    }
}
