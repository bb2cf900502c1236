using System.ServiceModel;
using VelnoLin.Services.Core;

namespace VelnoLin.Services.ProvisioningService.Contracts
{
    /// <summary>
    /// The provisioning service: the records of the provisioning jobs run on the server and the
    /// stations.
    /// </summary>
    [ServiceContract]
    public interface IProvisioningService
    {
        /// <summary>
        /// The initial (first successful) provisioning job of the server for the package and
        /// version of <paramref name="request"/>; the result is null when there is none.
        /// </summary>
        [OperationContract]
        Response<ProvisioningJobDescriptor> GetServerInitialJob(GetServerProvisioningJobRequest request);

        /// <summary>
        /// What the server knows of the classic installation the system was migrated from.
        /// </summary>
        [OperationContract]
        Response<LegacyDataDescriptor> GetLegacyData();
    }
}
