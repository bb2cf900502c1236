using System.Collections.Generic;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.FindingManagement.Contracts
{
    /// <summary>
    /// Reads and deletes findings.
    /// </summary>
    public interface IFindingDataService
    {
        /// <summary>One page of the findings of a patient.</summary>
        /// <param name="includeDeleted">Whether findings marked deleted are read too.</param>
        IList<FindingDto> GetAllFindingsByPatientId(int patientId, int pageSize, int pageIndex, bool includeDeleted);

        /// <summary>One page of the findings of a medium.</summary>
        /// <param name="includeDeleted">Whether findings marked deleted are read too.</param>
        IList<FindingDto> GetAllFindingsByMediaId(int mediaId, int pageSize, int pageIndex, bool includeDeleted);

        void Delete(int key);
    }
}
