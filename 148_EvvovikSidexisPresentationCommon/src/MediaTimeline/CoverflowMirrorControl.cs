/*
 * Holds a collection of image presenter 3D elements, and Clear empties it by removing the first
 * child once per child present.
 */
using System.Windows.Media.Media3D;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public class CoverflowMirrorControl : UiElement3DCollection<ImagePresenterControlBase>
    {
        public void Clear()
        {
            for (var index = this.Children.Count - 1; index >= 0; --index)
                Children.RemoveAt(0);
        }
    }
}
