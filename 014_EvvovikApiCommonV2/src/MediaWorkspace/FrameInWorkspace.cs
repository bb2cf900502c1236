using System.Windows;
using Evvovik.Api.Common.V2.MediaFrame;

namespace Evvovik.Api.Common.V2.MediaWorkspace
{
    /// <summary>
    /// Returns information about a frame contained in a medial workspace.
    /// </summary>
    public class FrameInWorkspace
    {
        /// <summary>
        /// Creates an instance of the <see cref="FrameInWorkspace"/> class.
        /// </summary>
        /// <param name="frame">The information (snapshot) about a frame.</param>
        /// <param name="position">
        /// The position of the top left of the frame in the workspace coordinate system
        /// (0.0 0.0 represents the top left of the working area).
        /// </param>
        /// <returns>An instance of the <see cref="FrameInWorkspace"/> class.</returns>
        public FrameInWorkspace(MediaFrameSnapshot frame, Point position)
        {
            // The snapshot and position are stored without checks.
            Frame = frame;
            Position = position;
        }

        /// <summary>
        /// The information (snapshot) about a frame.
        /// </summary>
        public MediaFrameSnapshot Frame { get; }

        /// <summary>
        /// The position of the top left of the frame in the workspace coordinate system.
        /// </summary>
        public Point Position { get; }
    }
}
