using System.Collections.Generic;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Data.PatientManagement.Contracts
{
    /// <summary>
    /// Stores and searches patients in their full form, several at a time.
    /// </summary>
    public interface ILegacyPatientDataService
    {
        /// <summary>
        /// Saves the patients (new ones are created) and tells which were saved and which rejected.
        /// </summary>
        PatientSaveResults SaveAll(IEnumerable<PatientDto> patients);

        /// <summary>
        /// The patients matching the query; fromIndex and pageSize 0 return all matches.
        /// </summary>
        IEnumerable<PatientDto> SearchPatients(IQueryList query, int fromIndex, int pageSize, bool includeDeleted);
    }
}
