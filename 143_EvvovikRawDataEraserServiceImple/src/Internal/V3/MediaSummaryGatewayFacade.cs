using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Api.RawDataEraser.V3;
using VelnoLin.Business.MediaManagement.Contracts;

namespace Evvovik.RawDataEraser.ServiceImplementation.Internal.V3
{
    /// <summary>
    /// Gives the plug-in the guids of a patient's media from the host's media summaries, without
    /// exposing the summaries themselves.
    /// </summary>
    internal class MediaSummaryGatewayFacade : IMediaSummaryGatewayFacade
    {
        private readonly IMediaSummaryGateway _mediaSummaryGateway;

        public MediaSummaryGatewayFacade(IMediaSummaryGateway mediaSummaryGateway)
        {
            _mediaSummaryGateway = mediaSummaryGateway;
        }

        public IList<Guid> GetMediaGuidsOfPatient(Guid patientGuid)
        {
            // Incomplete media (still being acquired or imported) are left out.
            var summarySet = _mediaSummaryGateway.GetSummarySetByPatientGuid(patientGuid, false);
            if (summarySet?.Summaries == null)
                return new List<Guid>();

            return summarySet.Summaries.Select(summary => summary.Guid).ToList();
        }
    }
}
