using System;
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

        /// <summary>The patient of the guid, or null when there is none.</summary>
        PatientDto GetByGuid(Guid guid);

        /// <summary>One page of the patients that match <paramref name="query"/>.</summary>
        /// <param name="includeDeleted">Whether patients marked deleted are found too.</param>
        IList<PatientDto> SearchPatients(QueryList query, int pageSize, int pageIndex, bool includeDeleted = false);

        /// <summary>The number of patients that match <paramref name="query"/>, over all pages.</summary>
        int PostPatientQueryCount(QueryList query);

        /// <summary>Stores the patient and returns it as stored, with its key set.</summary>
        PatientDto Save(PatientDto patient);

        void Delete(int key);
    }
}
