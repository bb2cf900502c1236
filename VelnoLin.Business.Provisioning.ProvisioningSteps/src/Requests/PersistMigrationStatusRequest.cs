using System;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Stores the status of the data migration through the data services.
    /// </summary>
    public class PersistMigrationStatusRequest
    {
        /// <summary>
        /// Keeps every value as given, without checks. IsMigrationRestart only travels alongside
        /// the status, and this class gives it no meaning.
        /// </summary>
        public PersistMigrationStatusRequest(string dataServicesRootUrl, bool isMigrationRestart, Guid packageId, Guid versionId, MigrationStatus migrationStatus)
        {
            DataServicesRootUrl = dataServicesRootUrl;
            IsMigrationRestart = isMigrationRestart;
            PackageId = packageId;
            VersionId = versionId;
            MigrationStatus = migrationStatus;
        }

        public string DataServicesRootUrl { get; }

        public bool IsMigrationRestart { get; }

        public Guid PackageId { get; }

        public Guid VersionId { get; }

        public MigrationStatus MigrationStatus { get; }
    }
}
