using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Dto.Viewsets;

namespace VelnoLin.Business.MediaManagement.Contracts.Viewset
{
    /// <summary>
    /// Finds viewsets (series of images arranged by a template) and their templates.
    /// </summary>
    public interface IViewsetQueryService
    {
        IScanModel TryGetViewsetScanModel(IOrderModel orderModel);

        ViewsetTemplateDto TryGetViewsetTemplateWithLogicalName(string logicalName);

        IEnumerable<ViewsetTemplateDto> GetAllViewsetTemplates();

        /// <summary>
        /// Two overloads, one taking the loaded medium and one taking only its guid.
        /// </summary>
        IEnumerable<Guid> GetAllScanModelAndImageGuidsFromViewset(IMediaBaseModel viewsetMedium);

        IEnumerable<Guid> GetAllScanModelAndImageGuidsFromViewset(Guid viewsetMediumGuid);

        /// <summary>
        /// Takes several media at once and returns the scans as a list.
        /// </summary>
        IList<IScanModel> FindViewsetScanModels(IEnumerable<IMediaBaseModel> media);

        bool IsMediaPartOfViewset(IMediaBaseModel medium);
    }
}
