using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Data.PatientManagement.Contracts
{
    /// <summary>
    /// Reads the patients in their compact form, page by page under a query.
    /// </summary>
    public interface IPatientCompactDataService
    {
        Task<IEnumerable<PatientCompactDto>> GetPatientsAsync(int fromIndex, int pageSize, IQueryList query, CancellationToken cancellationToken);

        Task<IEnumerable<Guid>> GetPatientGuidsAsync(int fromIndex, int pageSize, IQueryList query, CancellationToken cancellationToken = default);

        Task<int> GetPatientCountAsync(IQueryList query, CancellationToken cancellationToken);

        /// <summary>
        /// The position of the patient among the patients the query selects.
        /// </summary>
        Task<int> GetIndexOfPatientAsync(Guid patientGuid, IQueryList query, CancellationToken cancellationToken);

        Task<PatientCompactDto> TryGetPatientAsync(int patientKey, CancellationToken cancellationToken);

        Task<PatientCompactDto> TryGetPatientAsync(Guid patientGuid, CancellationToken cancellationToken);

        Task<PatientCompactDto> TryGetPatientAtIndexAsync(int index, IQueryList query, CancellationToken cancellationToken);

        Task<IEnumerable<PatientSliderData>> GetSliderDataAsync(IQueryList query, string letterGroupColumn, bool orderByDescending, CancellationToken cancellationToken);
    }
}
