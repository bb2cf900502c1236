using System.Collections.Generic;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Data.PatientManagement.Contracts
{
    /// <summary>
    /// Reads, searches and deletes stored patients.
    /// </summary>
    public interface IPatientDataService
    {
        PatientDto GetByKey(int key);

        /// <summary>One page of the patients that match <paramref name="query"/>.</summary>
        /// <param name="includeDeleted">Whether patients marked deleted are found too.</param>
        IList<PatientDto> SearchPatients(QueryList query, int pageSize, int pageIndex, bool includeDeleted);

        void Delete(int key);
    }
}
