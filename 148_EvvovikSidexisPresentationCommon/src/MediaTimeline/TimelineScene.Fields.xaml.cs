using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    /// The named elements of the timeline scene, which <c>IComponentConnector.Connect</c> (in the
    /// piece holding <c>InitializeComponent</c>) assigns while the scene's markup is loaded.
    /// </summary>
    public partial class TimelineScene
    {
        private bool _contentLoaded;

        internal TimelineScene root;
        internal Grid LayoutRoot;
        internal Viewport3D Viewport;
        internal PerspectiveCamera Camera;
        internal ModelVisual3D Light;
        internal AxisAngleRotation3D CarpetRotationNode;
        internal TranslateTransform3D CarpetTranslateNode;
        internal ModelVisual3D Carpet;
        internal MeshGeometry3D CarpetGeometry;
        internal GradientStop CarpetGradientStopBegin;
        internal GradientStop CarpetGradientStopEnd;
        internal TimelineContainer CoverflowsMediaContainer;
        internal TimelineContainer CoverflowsSessionContainer;
    }
}
