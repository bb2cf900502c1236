namespace Evvovik.Api.Common.V2.RemoteControl
{
    /// <summary>
    /// All commands of the remote control.
    /// Use via ProxyClient.RemoteControlGateway
    /// </summary>
    public interface IRemoteController
    {

        /// <summary>
        /// Maximizes or minimizes the current frame (awaits process between command for UI thread)
        /// </summary>
        void ToggleMaximizeCurrentFrame();

        /// <summary>
        /// Moves the current frame to the end of the frame list and activates the foremost frame (awaits process between command for UI thread)
        /// </summary>
        void CycleFrame();

        /// <summary>
        /// Closes the current frame (awaits process between command for UI thread)
        /// </summary>
        void CloseCurrentFrame();

        /// <summary>
        /// Closes all frames (awaits process between command for UI thread)
        /// </summary>
        void CloseAllFrames();

        /// <summary>
        /// Arranges all frames side by side (tiled view) (awaits process between command for UI thread)
        /// </summary>
        void ArrangeFramesSideBySide();

        /// <summary>
        /// Arranges all frames by tooth state (awaits process between command for UI thread)
        /// </summary>
        void ArrangeFramesByToothState();

        /// <summary>
        /// Arranges all frames overlapped (awaits process between command for UI thread)
        /// </summary>
        void ArrangeFramesOverlapped();

        /// <summary>
        /// Zooms in
        /// </summary>
        void ZoomIn();

        /// <summary>
        /// Zooms out
        /// </summary>
        void ZoomOut();

        /// <summary>
        /// Rotates to the left
        /// </summary>
        void RotateLeft();

        /// <summary>
        /// Rotates to the right
        /// </summary>
        void RotateRight();

        /// <summary>
        /// Mitrror the current frame
        /// </summary>
        void RotateHalfCircle();

        /// <summary>
        /// Adds a contrast optimization filter to current frame
        /// </summary>
        void AddContrastOptimizationFilter();

        /// <summary>
        /// Adds a relief filter to current frame
        /// </summary>
        void AddReliefFilter();

        /// <summary>
        /// Adds a blur filter to current frame
        /// </summary>
        void AddBlurFilter();

        /// <summary>
        /// Adds a sharpen filter to current frame
        /// </summary>
        void AddSharpenFilter();

        /// <summary>
        /// Removes the last filter from filter chain of current frame
        /// </summary>
        void RemoveLastFilter();

        /// <summary>
        /// Resets the filter chain of current frame
        /// </summary>
        void ResetFilter();
    }
}
