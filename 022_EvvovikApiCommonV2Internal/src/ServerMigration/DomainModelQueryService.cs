using System;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.Api.Common.V2.ServerMigration;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Api.Common.V2.Internal.ServerMigration
{
    /// <summary>
    /// <see cref="IDomainModelQueryService"/>.
    /// </summary>
    internal class DomainModelQueryService : IDomainModelQueryService
    {
        /// <summary>
        /// Lists patient and media ids through the patient manager and media summary gateway.
        /// </summary>
        private readonly IPatientManager _patientManager;
        private readonly IMediaSummaryGateway _mediaSummaryGateway;

        public DomainModelQueryService(IPatientManager patientManager, IMediaSummaryGateway mediaSummaryGateway)
        {
            _patientManager = patientManager;
            _mediaSummaryGateway = mediaSummaryGateway;
        }

        /// <inheritdoc />
        public IEnumerable<Guid> GetAllPatientGuids()
        {
            // Lazy evaluation could be a problem. Therefore ToList is used inside this method.
            return _patientManager.GetAllPatientModels().Select(patientModel => patientModel.Guid).ToList();
        }

        /// <inheritdoc />
        public IEnumerable<Guid> GetAllMediaGuids(Guid patientGuid)
        {
            // Lazy evaluation could be a problem. Therefore ToList is used inside this method.
            return _mediaSummaryGateway.GetSummarySetByPatientGuid(patientGuid, true).Summaries
                .Select(mediaSummary => mediaSummary.Guid).ToList();
        }
    }
}
