using System.Collections.Generic;
using System.Threading;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    /// <summary>
    /// Queries over the media of the data services.
    /// </summary>
    public interface IMediaQueryDataService
    {
        /// <summary>
        /// All media of the patient with the key <paramref name="patientKey"/>, narrowed by
        /// <paramref name="filter"/> when one is given.
        /// </summary>
        IList<MediaBaseDto> GetAllFromPatientByKey(int patientKey, QueryList filter, CancellationToken cancellationToken);
    }
}
