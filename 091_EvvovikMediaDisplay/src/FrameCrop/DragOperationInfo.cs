using System.Windows;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Scenes3D.ViewportScenes.Base;

namespace Evvovik.MediaDisplay.FrameCrop
{
    /// <summary>
    /// Internal class to store all informations that are related to a dragging operation
    /// </summary>
    internal sealed class DragOperationInfo
    {
        /// <summary>
        /// Constructs a new instance of the <see cref="DragOperationInfo"/> class
        /// </summary>
        /// <param name="viewport">The viewport of the targeted media frame</param>
        /// <param name="target">The target media frame</param>
        /// <param name="initialPadding">The initial padding of the viewport</param>
        /// <param name="maxPadding">The maximum possible padding with regards to the outer borders of the media frame</param>
        /// <param name="placeholderViewModel">The view model of the displayed placeholder</param>
        public DragOperationInfo(MediaFrameViewBase viewport, IMediaFrameViewModel target, Thickness initialPadding, Size maxPadding, PlaceholderViewModel placeholderViewModel)
        {
            // The values are captured once when the drag starts, so later changes to the viewport
            // padding do not alter InitialPadding; offsets computed during the drag stay relative
            // to this starting state.
            this.Viewport = viewport;
            this.Target = target;
            this.InitialPadding = initialPadding;
            // MaxPadding is a Size rather than a Thickness, so it holds one limit per axis and not
            // separate limits for each edge.
            this.MaxPadding = maxPadding;
            // No argument is checked for null, so a drag handler that reads any of these
            // properties must be given non-null values here.
            this.PlaceholderViewModel = placeholderViewModel;
        }

        /// <summary>
        /// Gets the viewport of the targeted media frame
        /// </summary>
        public MediaFrameViewBase Viewport { get; }
        /// <summary>
        /// Gets the target media frame view model
        /// </summary>
        public IMediaFrameViewModel Target { get; }
        /// <summary>
        /// Gets the initial padding of the viewport
        /// </summary>
        public Thickness InitialPadding { get; }
        /// <summary>
        /// Gets the maximum possible padding with regards to the outer borders of the media frame
        /// </summary>
        public Size MaxPadding { get; }
        /// <summary>
        /// Gets the view model of the displayed placeholder
        /// </summary>
        public PlaceholderViewModel PlaceholderViewModel { get; }
    }
}
