using System;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Deletes the record of a client provisioning job through the data services.
    /// </summary>
    public class DeleteClientJobRequest
    {
        public DeleteClientJobRequest(string dataServicesRootUrl, Guid packageId, Guid versionId, Guid clientJobId)
        {
            DataServicesRootUrl = dataServicesRootUrl;
            PackageId = packageId;
            VersionId = versionId;
            ClientJobId = clientJobId;
        }

        public string DataServicesRootUrl { get; }

        public Guid PackageId { get; }

        public Guid VersionId { get; }

        public Guid ClientJobId { get; }
    }
}
