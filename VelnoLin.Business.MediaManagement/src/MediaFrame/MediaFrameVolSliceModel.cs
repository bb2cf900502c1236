using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.MediaFrame
{
    /// <summary>
    /// A frame showing a thin planar slice of a volume through its focus point.
    /// </summary>
    public class MediaFrameVolSliceModel : MediaFrameVolSliceProjectionBase, IMediaFrameVolSliceModel, IMediaFrameBoxRoiFocusPoint
    {
        public MediaFrameVolSliceModel(MediaFrameBaseDIArgs diArgs)
            : base(diArgs)
        {
        }

        public override VolumeProjectionType ProjectionType => VolumeProjectionType.Slice;
    }
}
