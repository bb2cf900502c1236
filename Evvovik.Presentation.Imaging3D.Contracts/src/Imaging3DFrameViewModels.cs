using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;

namespace Evvovik.Presentation.Imaging3D.Contracts
{
    /// <summary>A slice frame of the 3D workspace whose slice rotation the user can undo.</summary>
    public interface ISidexisMediaFrameSliceViewModel : IMediaFrameViewModelVolSliceProjection
    {
        new IMediaFrameVolSliceProjection Model { get; set; }

        /// <summary>Turns the slice back to its unrotated orientation.</summary>
        void ResetSliceRotation();
    }

    /// <summary>The 3D frame of the 3D workspace.</summary>
    public interface ISidexisMediaFrameVol3DViewModel : IMediaFrameVol3DViewModel
    {
        new IMediaFrameVol3DModel Model { get; set; }
    }

    /// <summary>A panorama frame with an inspector window that <see cref="ToggleInspectionWindowCommand"/> shows or hides.</summary>
    public interface IInspectableMediaFrameVolPanoramaViewModel : IMediaFrameVolPanoramaViewModel
    {
        new IMediaFrameVolProjection Model { get; set; }

        Vector Panning { get; set; }

        IOwsUICommand ToggleInspectionWindowCommand { get; }

        bool IsInspectorVisible { get; set; }

        IPanoramaInspectorViewModel PanoramaInspector { get; set; }
    }

    /// <summary>
    /// The panorama shown in the inspector window: it follows the zoom, panning and place of the
    /// main panorama and lets the user move the focus within the panorama region.
    /// </summary>
    public interface IPanoramaInspectorViewModel : IMediaFrameVolPanoramaViewModel
    {
        new IMediaFramePanoramaInspectorModel Model { get; set; }

        new double Zoom { get; set; }

        Vector Panning { get; set; }

        /// <summary>Where the focus point stands in the inspector's canvas.</summary>
        Point FocusPointInCanvas { get; set; }

        Visibility Visibility { get; set; }

        /// <summary>The thickness of the panorama region; the focus moves within half of it on each side.</summary>
        double BoundingThickness { get; set; }

        bool IsTextColorInverted { get; set; }
    }
}
