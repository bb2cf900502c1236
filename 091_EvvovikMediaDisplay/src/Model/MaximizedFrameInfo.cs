/*
 * Holds a snapshot of a media frame's position, size, zoom and panning so the values can be
 * written back onto a frame later. The copying constructor reads these six values from a frame
 * model, and Restore writes them onto the given target. The parameterless constructor starts with
 * zoom 1 and everything else zero.
 */
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Infrastructure.Core.Assertions;

namespace Evvovik.MediaDisplay.Model
{
    public sealed partial class MaximizedFrameInfo
    {
        /// <summary>
        /// Zoom is set to 1, while position, size and panning keep their zero defaults.
        /// </summary>
        public MaximizedFrameInfo()
        {
            Zoom = 1d;
        }

        /// <summary>
        /// Copies the frame's six values once, at construction, so later changes to the frame do
        /// not reach this snapshot.
        /// </summary>
        public MaximizedFrameInfo(IMediaFrameModel original)
        {
            Assertion.NotNull(original, () => original);

            Width = original.Width;
            Height = original.Height;
            Zoom = original.Zoom;
            X = original.X;
            Y = original.Y;
            Panning = original.Panning;
        }

        public double X
        {
            get => _x;
            set
            {
                _x = value;
            }
        }

        public double Y
        {
            get => _y;
            set
            {
                _y = value;
            }
        }

        public double Width
        {
            get => _width;
            set
            {
                _width = value;
            }
        }

        public double Height
        {
            get => _height;
            set
            {
                _height = value;
            }
        }

        public double Zoom
        {
            get => _zoom;
            set
            {
                _zoom = value;
            }
        }

        public Vector Panning
        {
            get => _panning;
            set
            {
                _panning = value;
            }
        }

        /// <summary>
        /// Writes all six stored values onto target, mirroring the constructor's copy. The snapshot
        /// is left unchanged, so it can be restored more than once.
        /// </summary>
        public void Restore(IMediaFrameModel target)
        {
            target.X = X;
            target.Y = Y;
            target.Width = Width;
            target.Height = Height;
            target.Zoom = Zoom;
            target.Panning = Panning;
        }

        /// <summary>
        /// Backing fields stay zero until set, except zoom, which the parameterless constructor
        /// sets to 1.
        /// </summary>
        private double _x;
        private double _y;
        private double _width;
        private double _height;
        private double _zoom;
        private Vector _panning;
    }
}
