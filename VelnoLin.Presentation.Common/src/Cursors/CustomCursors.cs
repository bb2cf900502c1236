using System.Windows.Input;

namespace VelnoLin.Presentation.Common.Cursors
{
    /// <summary>
    /// The cursors of the platform's own gestures. The pictures of the custom cursors are not in the
    /// repository, so each gesture shows the standard cursor that tells the same movement.
    /// </summary>
    public static class CustomCursors
    {
        /// <summary>Moving the focus through the depth of a view (dragging up and down).</summary>
        public static Cursor ZPlane => System.Windows.Input.Cursors.SizeNS;
    }
}
