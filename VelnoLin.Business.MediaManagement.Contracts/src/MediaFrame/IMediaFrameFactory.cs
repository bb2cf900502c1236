using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame
{
    /// <summary>
    /// Creates frames showing media.
    /// </summary>
    public interface IMediaFrameFactory
    {
        IMediaFrameModel Copy(IMediaFrameModel source);

        /// <summary>
        /// One overload takes a summary container and the other a media model; creation itself
        /// takes only the model.
        /// </summary>
        bool CanCreateNewAndSetMedia(IMediaSummaryContainer media, VolumeProjectionType projectionType);

        bool CanCreateNewAndSetMedia(IMediaBaseModel media, VolumeProjectionType projectionType);

        IMediaFrameModel CreateNewAndSetMedia(IMediaBaseModel media, VolumeProjectionType projectionType);

        /// <summary>
        /// Takes the same arguments as CreateNewAndSetMedia, so the cost can be weighed before
        /// creating.
        /// </summary>
        IEnumerable<MemCostToken> CalcCreateNewAndSetMediaMemCost(IMediaBaseModel media, VolumeProjectionType projectionType);

        void AddDefaultAnnotations(IMediaFrameModel frame);
    }
}
