using System;
using System.Windows;

namespace Evvovik.Api.Common.V2.Device
{
    /// <summary>
    /// Represents a context of an acquisition between order and image acquisition.
    /// </summary>
    public interface IAcquisitionContext : IDisposable
    {
        /// <summary>
        /// Event on change of <see cref="IsAcquisitionInProgress"/>.
        /// Event handler is called asynchronously.
        /// </summary>
        event Action OnIsAcquisitionInProgressChanged;

        /// <summary>
        /// Event immediately set by the server logic if an acquisition is in progress.
        /// This value is not influenced by <see cref="HideAcquisitionView"/> nor
        /// <see cref="UnhideAcquisitionView"/>.
        /// </summary>
        /// <remarks>
        /// Useful to determine if an acquisition module is safe to use with
        /// other devices (e.g. use of a new voxel with extracted volume blocks
        /// is not possible).
        /// </remarks>
        bool IsAcquisitionInProgress { get; }

        /// <summary>
        /// Creates a visual representation of the acquisition page.
        /// Sets unhiding the view as precondition of a call.
        /// </summary>
        UIElement CreateAcquisitionView();

        /// <summary>
        /// Lets the driver know that the AcquisitionView's visibility has been set to <see cref="Visibility.Collapsed"/>.
        /// </summary>
        void HideAcquisitionView();

        /// <summary>
        /// Lets the driver know that the AcquisitionView is visible again from <see cref="Visibility.Collapsed"/>.
        /// </summary>
        void UnhideAcquisitionView();
    }
}
