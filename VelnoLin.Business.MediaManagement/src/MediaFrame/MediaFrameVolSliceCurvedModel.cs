using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.MediaFrame
{
    /// <summary>
    /// A frame showing a slice across the panorama curve of a volume at the focus point.
    /// </summary>
    public class MediaFrameVolSliceCurvedModel : MediaFrameVolSliceProjectionBase, IMediaFrameVolSliceCurvedModel, IMediaFrameBoxRoiFocusPoint
    {
        public MediaFrameVolSliceCurvedModel(MediaFrameBaseDIArgs diArgs)
            : base(diArgs)
        {
        }

        public override VolumeProjectionType ProjectionType => VolumeProjectionType.SliceCurved;

        /// <summary>The panorama curve of the shown volume; null without a volume or curve.</summary>
        public PanoramaRegion EffectivePanoramaRegion => Volume?.PanoramaCurve;

        protected override void OnVolumePropertyChanged(string propertyName)
        {
            if (propertyName == nameof(IVolumeModel.PanoramaCurve))
                RaisePropertyChanged(nameof(EffectivePanoramaRegion));
        }
    }
}
