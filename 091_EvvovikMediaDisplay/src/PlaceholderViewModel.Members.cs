using System.Windows;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace Evvovik.MediaDisplay
{
    /// <summary>
    /// Drag-and-drop members of the placeholder that the light desk view model reads.
    /// </summary>
    public partial class PlaceholderViewModel
    {
        private bool _isInGhostMode;
        private Vector _coordinateOffset;
        private ScaleTransform _sizeTransform = new ScaleTransform(1d, 1d);

        /// <summary>The scan of the viewset the placeholder belongs to (see <see cref="ViewsetScan"/>).</summary>
        public IScanModel Scan => ViewsetScan;

        /// <summary>True while a dragged frame previews itself on this placeholder.</summary>
        public bool IsInGhostMode
        {
            get => _isInGhostMode;
            set => CompareSetRaiseProperty(ref _isInGhostMode, value);
        }

        /// <summary>Offset from the placeholder's own coordinates to the desk's drag coordinates.</summary>
        public Vector CoordinateOffset
        {
            get => _coordinateOffset;
            set => CompareSetRaiseProperty(ref _coordinateOffset, value);
        }

        /// <summary>Scale from the placeholder's own coordinates to the desk's drag coordinates.</summary>
        public ScaleTransform SizeTransform
        {
            get => _sizeTransform;
            set => CompareSetRaiseProperty(ref _sizeTransform, value ?? new ScaleTransform(1d, 1d));
        }

        /// <summary>
        /// The area a dropped frame is taken by this placeholder: its bounds, in its own coordinates.
        /// </summary>
        public Rect CalculateSensibleElementArea()
        {
            return new Rect(X, Y, Width, Height);
        }
    }
}
