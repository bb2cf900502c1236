using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts.Base;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    /// <summary>
    /// Reads, stores and deletes the stored media sessions (a session is stored with its workspaces).
    /// </summary>
    public interface IMediaSessionDataService : IDataServiceBase<MediaSessionDto>
    {
        /// <summary>One page of the patient's sessions, with their workspaces.</summary>
        /// <param name="includeDeleted">Whether sessions marked deleted are read too.</param>
        IList<MediaSessionDto> GetAllByPatientGuid(Guid patientGuid, int pageIndex, int pageSize, bool includeDeleted);
    }
}
