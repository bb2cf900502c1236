using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Infrastructure.Core.Assertions;
using System.Windows;

namespace Evvovik.Business.MediaDisplay
{
    /// <summary>
    /// Wraps relevant frame parameters to allow restoring the frames explicitly
    /// </summary>
    public sealed class MaximizedFrameInfo
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public MaximizedFrameInfo()
        {
            // A new info starts at zoom 1.0 and not 0, so restoring an info that was never filled
            // does not scale the frame to nothing.
            Zoom = 1.0;
        }
        /// <summary>
        /// Copy constructor supporting backup
        /// </summary>
        public MaximizedFrameInfo(IMediaFrameModel original)
        {
            // The copy constructor rejects null before it reads any member of the frame.
            Assertion.NotNull(original, () => original);

            // All six values are taken together so that Restore can later give back the exact
            // layout the frame had before it was maximized.
            X = original.X;
            Y = original.Y;
            Width = original.Width;
            Height = original.Height;
            Zoom = original.Zoom;
            Panning = original.Panning;
        }
        /// <summary>
        /// X coordinate of MediaFrame
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Y coordinate of MediaFrame
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// Actual width of the contained MediaFrame
        /// </summary>
        /// <remarks>
        /// For MediaFrames the size equals the rendered media image size including zoom and rotation.
        /// For MediaReferenceFrames the size is determined by the visual parameters of the reference line(s).
        /// </remarks>
        public double Width { get; set; }

        /// <summary>
        /// Actual height of the contained MediaFrame
        /// </summary>
        /// <remarks>
        /// For MediaFrames the size equals the rendered media image size including zoom and rotation.
        /// For MediaReferenceFrames the size is determined by the visual parameters of the reference line(s).
        /// </remarks>
        public double Height { get; set; }

        /// <summary>
        /// The additional zoom to have a smooth transition from empty to entire frame
        /// </summary>
        public double Zoom { get; set; }

        /// <summary>
        /// The panning of the frame
        /// </summary>
        public Vector Panning { get; set; }

        /// <summary>
        /// Restore relevant parameters in to the target
        /// </summary>
        public void Restore(IMediaFrameModel target)
        {
            // The values are written in the same order they were read. The target is not checked
            // for null here.
            target.X = X;
            target.Y = Y;
            target.Width = Width;
            target.Height = Height;
            target.Zoom = Zoom;
            target.Panning = Panning;
        }
    }
}
