// Stand-in for the panorama scene view: the real view renders the panorama of the volume in a
// WPF Viewport3D; this one shows the plain viewport of MediaFrameViewBase and moves the frame's
// focus point as the real view does.
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Presentation.Model.MediaFrame.Base;
using VelnoLin.Presentation.Scenes3D.ViewportScenes.Base;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes
{
    /// <summary>The view of a panorama frame (its view model is the DataContext).</summary>
    public class MediaFrameVolPanoramaView : MediaFrameViewBase
    {
        /// <summary>Moves the frame's focus point to the volume point shown at <paramref name="position"/> (view pixels).</summary>
        public void SetFocusPointInCanvas(Point position)
        {
            if (ViewModel is MediaFrameVolProjectionViewModelBase viewModel)
                viewModel.FocusPointInCanvas = position;
        }

        /// <summary>
        /// Moves the frame's focus point to <paramref name="roiPosition"/> in the coordinates of the
        /// panorama curve's region (along the curve, across it, height).
        /// </summary>
        public void SetSplineRoiPosition(Point3D roiPosition)
        {
            var frame = (ViewModel as MediaFrameVolProjectionViewModelBase)?.Model;
            if (frame?.FocusPoint is OwsFocusPoint focusPoint)
                frame.SetPosition(focusPoint.ChangeRoiPosition(roiPosition).Position);
        }
    }
}
