using System;

namespace VelnoLin.Services.ProvisioningService.Contracts
{
    /// <summary>
    /// The initial provisioning job of one station (its NetBIOS name) for a package and version.
    /// </summary>
    public class GetClientProvisioningJobRequest
    {
        public GetClientProvisioningJobRequest()
        {
        }

        public GetClientProvisioningJobRequest(Guid packageId, Guid versionId, string clientNetBiosName)
        {
            PackageId = packageId;
            VersionId = versionId;
            ClientNetBiosName = clientNetBiosName;
        }

        public Guid PackageId { get; set; }

        public Guid VersionId { get; set; }

        public string ClientNetBiosName { get; set; }
    }
}
