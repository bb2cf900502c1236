using System;

namespace VelnoLin.Services.ProvisioningService.Contracts
{
    /// <summary>
    /// Which provisioning job record to delete: the job of the package and version with the given id.
    /// </summary>
    public class DeleteProvisioningJobRequest
    {
        public DeleteProvisioningJobRequest()
        {
        }

        public DeleteProvisioningJobRequest(Guid packageId, Guid versionId, Guid provisioningJobId)
        {
            PackageId = packageId;
            VersionId = versionId;
            ProvisioningJobId = provisioningJobId;
        }

        public Guid PackageId { get; set; }

        public Guid VersionId { get; set; }

        public Guid ProvisioningJobId { get; set; }
    }
}
