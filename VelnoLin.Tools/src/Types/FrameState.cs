using System.Windows;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// A snapshot of how a media frame shows its content: zoom, panning, resolution (content units
    /// per pixel) and the size of the content.
    /// </summary>
    public sealed class FrameState
    {
        public FrameState(double zoom, Vector panning, double resolution, Size contentSize)
        {
            Zoom = zoom;
            Panning = panning;
            Resolution = resolution;
            ContentSize = contentSize;
        }

        public double Zoom { get; }

        public Vector Panning { get; }

        public double Resolution { get; }

        public Size ContentSize { get; }
    }
}
