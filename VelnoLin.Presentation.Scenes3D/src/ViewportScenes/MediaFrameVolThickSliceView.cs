// Stand-in for the thick slice scene view: the real view renders a (thick) slice or cephalometric
// projection of the volume in a WPF Viewport3D; this one shows the plain viewport of MediaFrameViewBase.
using VelnoLin.Presentation.Scenes3D.ViewportScenes.Base;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes
{
    /// <summary>The view of a thick slice frame (its view model is the DataContext).</summary>
    public class MediaFrameVolThickSliceView : MediaFrameViewBase
    {
    }
}
