/*
 * Carries one converted media item. The exam id and base media are read-only, while the frame
 * model and converted frame data can be replaced.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Sidexis.Business.Common.Contracts.Media
{
    public interface IConvertedDdToOwsDto
    {
        Guid ExamGuid { get; }
        IMediaBaseModel MediaBaseModel { get; }
        IMediaFrameModel MediaFrameModel { get; set; }
        ConvertedMediaFrameData MediaFrameData { get; set; }
    }
}
