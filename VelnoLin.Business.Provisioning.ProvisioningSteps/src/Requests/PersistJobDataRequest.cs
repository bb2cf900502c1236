using System;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Stores the record of a provisioning job through the data services.
    /// </summary>
    public class PersistJobDataRequest : IPersistJobData
    {
        /// <summary>
        /// Keeps every value exactly as given, without checks, so a null root url or a null job
        /// descriptor passes through unchanged.
        /// </summary>
        public PersistJobDataRequest(string dataServicesRootUrl, Guid packageId, Guid versionId, ProvisioningJobDescriptor provisioningJobDescriptor)
        {
            DataServicesRootUrl = dataServicesRootUrl;
            PackageId = packageId;
            VersionId = versionId;
            ProvisioningJobDescriptor = provisioningJobDescriptor;
        }

        public string DataServicesRootUrl { get; }

        public Guid PackageId { get; }

        public Guid VersionId { get; }

        public ProvisioningJobDescriptor ProvisioningJobDescriptor { get; }
    }
}
