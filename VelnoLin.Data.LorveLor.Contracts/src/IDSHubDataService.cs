using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.LorveLor.Contracts
{
    /// <summary>
    /// The data of the hub that cases (CAD/CAM assets) come from.
    /// </summary>
    [ServiceContract]
    public interface IDSHubDataService
    {
        /// <summary>
        /// The preview image of the given assets.
        /// </summary>
        [OperationContract]
        Stream LoadPreviewImage(List<Guid> assetIds);

        /// <summary>
        /// The medium of the case, or null when there is none.
        /// </summary>
        [OperationContract]
        MediaBaseDto TryGetCase(Guid caseId);

        [OperationContract]
        string LoadDefaultPatientAdapterLogicalName();

        [OperationContract]
        string LoadActivePatientAdapterLogicalName();

        [OperationContract]
        string GetHubIPAddress();
    }
}
