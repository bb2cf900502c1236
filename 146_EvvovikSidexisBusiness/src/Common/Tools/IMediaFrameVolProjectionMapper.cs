using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Sidexis.Business.Common.Tools
{
    /// <summary>
    /// Handles the mapping of the graphic properties between projections that are part of a volume.
    /// Usually used in for features that are not bound to the volume lifetime.
    /// </summary>
    public interface IMediaFrameVolProjectionMapper
    {
        /// <summary>
        /// Maps the values to volume specific projections. (e.g use the same window center and width for thin vs thick).
        /// </summary>
        /// <param name="mediaFrameModelSource">The media frame model source.</param>
        /// <param name="mediaFrameModelDest">The media frame model dest.</param>
        /// <param name="mapBCGFilters">True if the contrast and brightness settings should be mapped.</param>
        void Map(IMediaFrameVolProjection mediaFrameModelSource, IMediaFrameVolProjection mediaFrameModelDest, bool mapBCGFilters = true);

        /// <summary>
        /// Clears the stored property values from the previous occurring <see cref="Map(VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base.IMediaFrameVolProjection,VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base.IMediaFrameVolProjection,bool)"></see> call.
        /// </summary>
        void ClearStoredPropertyValues();
    }
}
