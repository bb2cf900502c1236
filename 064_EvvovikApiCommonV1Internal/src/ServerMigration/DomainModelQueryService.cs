using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.Api.Common.V1.ServerMigration;

namespace Evvovik.Api.Common.V1.Internal.ServerMigration
{
    /// <summary>
    /// The domain model queries of the first API version's server migration steps: the second version's.
    /// </summary>
    internal class DomainModelQueryService : V2.Internal.ServerMigration.DomainModelQueryService, IDomainModelQueryService
    {
        public DomainModelQueryService(IPatientManager patientManager, IMediaSummaryGateway mediaSummaryGateway)
            : base(patientManager, mediaSummaryGateway)
        {
        }
    }
}
