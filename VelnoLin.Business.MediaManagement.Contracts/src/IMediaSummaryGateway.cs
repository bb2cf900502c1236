using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts
{
    /// <summary>
    /// Reads media summaries without loading the media.
    /// </summary>
    public interface IMediaSummaryGateway
    {
        /// <summary>
        /// Four overloads select by patient, one medium, several media or patient guid; only two
        /// take includeIncomplete, which defaults to false.
        /// </summary>
        IMediaSummarySet GetSummarySet(IPatientModel patient);

        IMediaSummarySet GetSummarySet(Guid mediaGuid, bool includeIncomplete = false);

        IMediaSummarySet GetSummarySet(IEnumerable<Guid> mediaGuids);

        IMediaSummarySet GetSummarySetByPatientGuid(Guid patientGuid, bool includeIncomplete = false);
    }
}
