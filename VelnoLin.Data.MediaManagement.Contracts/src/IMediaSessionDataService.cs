using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    /// <summary>
    /// Reads and deletes the stored media sessions.
    /// </summary>
    public interface IMediaSessionDataService
    {
        /// <summary>One page of the patient's sessions, with their workspaces.</summary>
        /// <param name="includeDeleted">Whether sessions marked deleted are read too.</param>
        IList<MediaSessionDto> GetAllByPatientGuid(Guid patientGuid, int pageIndex, int pageSize, bool includeDeleted);

        void Delete(int key);
    }
}
