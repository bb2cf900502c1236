using System;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Deletes the record of the server provisioning job directly in the database.
    /// </summary>
    public class DeleteServerJobRequest
    {
        public DeleteServerJobRequest(DatabaseDescriptor databaseDescriptor, Guid packageId, Guid versionId, Guid serverJobId)
        {
            DatabaseDescriptor = databaseDescriptor;
            PackageId = packageId;
            VersionId = versionId;
            ServerJobId = serverJobId;
        }

        public DatabaseDescriptor DatabaseDescriptor { get; }

        public Guid PackageId { get; }

        public Guid VersionId { get; }

        public Guid ServerJobId { get; }
    }
}
