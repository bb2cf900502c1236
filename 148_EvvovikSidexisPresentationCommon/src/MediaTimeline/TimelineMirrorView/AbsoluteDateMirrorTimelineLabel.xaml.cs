/*
 * Code-behind for a mirror-view timeline label. It loads its XAML layout and ignores brush color
 * requests from TimelineLabel.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineMirrorView
{
    /// <summary>
    /// Interaction logic for AbsoluteDateMirrorTimelineLabel.xaml
    /// </summary>
    public partial class AbsoluteDateMirrorTimelineLabel : TimelineLabel
    {
        public AbsoluteDateMirrorTimelineLabel()
        {
            InitializeComponent();


        }

        /// <summary>
        /// Empty body, so a color passed here leaves this label unchanged.
        /// </summary>
        protected override void SetBrushColor(System.Windows.Media.Color color)
        {
        }
    }
}
