using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.ProgressMessages
{
    /// <summary>
    /// View laid over the application's content while operations run, showing the progress messages.
    /// </summary>
    public interface IProgressOverlayView : IView<IProgressMessagesViewModel>
    {
    }
}
