using System;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Event arguments describing a change of the rendering state.
    /// </summary>
    public class RenderingStateChangingEventArgs : EventArgs
    {
        /// <summary>
        /// The scene drawn.
        /// </summary>
        public RenderingStateChangingEventArgs(RenderingState state, Scene scene, TimeSpan logicalTime)
        {
            State = state;
            Scene = scene;
            LogicalTime = logicalTime;
        }

        public Scene Scene { get; private set; }
        /// <summary>
        /// The logical time at which the Rendering event occurred.
        /// </summary>
        public TimeSpan LogicalTime { get; private set; }

        /// <summary>
        /// Phase of the rendering pass this event reports; the setter is private, so the value is
        /// fixed once the arguments are created.
        /// </summary>
        public RenderingState State { get; private set; }
        /// <summary>
        /// Rendering state.
        /// </summary>
        public enum RenderingState
        {
            /// <summary>
            /// Members have no explicit values, so Starting is 0 and also the value State holds if
            /// it is never assigned.
            /// </summary>
            Starting,
            Finished,
            Idle
        }
    }
}
