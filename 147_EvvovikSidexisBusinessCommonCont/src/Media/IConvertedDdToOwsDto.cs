/*
 * Result of converting one item: an exam guid, media base and frame models, converted frame data
 * and order info. It also carries the related GenericImExportDto and a settable media base guid
 * for that DTO.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Media
{
    using VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using System;

    public interface IConvertedDdToOwsDto
    {
        Guid ExamGuid { get; }
        IMediaBaseModel MediaBaseModel { get; }
        IMediaFrameModel MediaFrameModel { get; set; }

        GenericImExportDto RelatedGenericImExportDto { get; }
        Guid OldMediaBaseModelGuidForGenericImExportDto { get; set; }

        ConvertedMediaFrameData MediaFrameData { get; set; }

        OrderImportInfo Order { get; set; }
    }
}
