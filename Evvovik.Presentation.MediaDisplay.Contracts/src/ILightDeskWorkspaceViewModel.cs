using System.Windows;
using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.MediaDisplay.Contracts
{
    /// <summary>
    /// The view model of the light desk workspace view.
    /// </summary>
    public interface ILightDeskWorkspaceViewModel
    {
        /// <summary>
        /// Pans the current frame by the given offset.
        /// </summary>
        IOwsUICommand<Vector> CurrentFramePanCommand { get; }

        /// <summary>
        /// Zooms the current frame by the given factor.
        /// </summary>
        IOwsUICommand<double> CurrentFrameZoomCommand { get; }
    }
}
