using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Presentation.Model.Contracts.MediaFrame
{
    /// <summary>A frame that shows a raster image.</summary>
    public interface IMediaFrameRasterImageViewModel : IMediaFrameViewModel
    {
    }

    /// <summary>A frame that shows a projection of a volume.</summary>
    public interface IMediaFrameViewModelVolProjection : IMediaFrameViewModel
    {
        /// <summary>The volume projection frame shown.</summary>
        new IMediaFrameVolProjection Model { get; }
    }

    /// <summary>A frame that shows a slice of a volume, with a focus point.</summary>
    public interface IMediaFrameViewModelVolSliceProjection : IMediaFrameViewModelVolProjection
    {
        /// <summary>The slice frame shown.</summary>
        new IMediaFrameVolSliceProjection Model { get; }

        /// <summary>The slice orientation the frame was set to (the model's).</summary>
        OrientedRectangle Slice { get; set; }

        /// <summary>The slice actually shown, after the user's rotations and moves (the model's).</summary>
        OrientedRectangle EffectiveSlice { get; set; }

        IOwsFocusPoint FocusPoint { get; }

        /// <summary>Where the focus point stands in the frame's canvas.</summary>
        Point FocusPointInCanvas { get; set; }
    }

    /// <summary>A frame that shows a panoramic curve projection of a volume.</summary>
    public interface IMediaFrameVolPanoramaViewModel : IMediaFrameViewModelVolSplineProjection, IMediaFrameViewModelVolProjection
    {
        /// <summary>The panorama model's focus point, in the slab along the panorama curve.</summary>
        ISplineRoiFocusPoint FocusPoint { get; }
    }

    /// <summary>A frame that shows a thick slice of a volume.</summary>
    public interface IMediaFrameVolThickSliceViewModel : IMediaFrameViewModelVolProjection
    {
    }

    /// <summary>A frame that shows a volume in 3D.</summary>
    public interface IMediaFrameVol3DViewModel : IMediaFrameViewModelVolProjection
    {
        IMeshesCaseAnnotationModel CadCamMeshesCase { get; }
    }
}
