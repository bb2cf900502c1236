/*
 * A 3D element collection whose children are coverflow mirror controls; it adds no behavior.
 */
using System.Windows.Media.Media3D;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public class TimelineMirrorContainer : UiElement3DCollection<CoverflowMirrorControl>
    {
        public TimelineMirrorContainer()
        {
        }
    }
}
