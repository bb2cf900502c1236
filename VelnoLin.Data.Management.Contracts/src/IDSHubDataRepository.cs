using System;
using System.Collections.Generic;
using System.IO;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Contracts
{
    /// <summary>
    /// Reads the data of the hub that cases (CAD/CAM assets) come from.
    /// </summary>
    public interface IDSHubDataRepository
    {
        Stream LoadPreviewImage(List<Guid> assetIds);

        /// <summary>
        /// The medium of the case, or null when there is none.
        /// </summary>
        MediaBaseDto TryGetCase(Guid caseId);

        string LoadDefaultPatientAdapterLogicalName();

        string LoadActivePatientAdapterLogicalName();

        string GetHubIPAddress();
    }
}
