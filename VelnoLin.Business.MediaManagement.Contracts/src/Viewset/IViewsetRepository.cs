using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Data.Dto.Viewsets;

namespace VelnoLin.Business.MediaManagement.Contracts.Viewset
{
    /// <summary>
    /// Reads and writes the viewset data of viewset scans.
    /// </summary>
    public interface IViewsetRepository
    {
        /// <summary>
        /// Loading and saving each come as a pair: one by scan guid and one by scan model.
        /// </summary>
        ViewsetDto LoadMetadata(Guid scanGuid);

        ViewsetDto LoadMetadata(IScanModel scanModel);

        void SaveMetadata(Guid scanGuid, ViewsetDto viewset);

        void SaveMetadata(IScanModel scanModel, ViewsetDto viewset);

        IEnumerable<IMediaSummaryContainer> GetContainedMediaSummaries(ViewsetDto viewset);

        /// <summary>
        /// GetViewset, LoadViewset and LoadMetadata all return ViewsetDto; LoadViewset starts from
        /// a root medium rather than from a scan.
        /// </summary>
        ViewsetDto GetViewset(IScanModel scanModel);

        ViewsetDto LoadViewset(IMediaBaseModel rootModel);
    }
}
