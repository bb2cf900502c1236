using System;

namespace VelnoLin.Services.ProvisioningService.Contracts
{
    /// <summary>
    /// Asks for the server's provisioning job of one package version.
    /// </summary>
    public class GetServerProvisioningJobRequest
    {
        public GetServerProvisioningJobRequest()
        {
        }

        public GetServerProvisioningJobRequest(Guid packageId, Guid versionId)
        {
            PackageId = packageId;
            VersionId = versionId;
        }

        public Guid PackageId { get; set; }

        public Guid VersionId { get; set; }
    }
}
