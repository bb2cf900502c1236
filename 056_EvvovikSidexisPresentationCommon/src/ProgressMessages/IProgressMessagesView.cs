using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.ProgressMessages
{
    /// <summary>
    /// View showing the progress messages.
    /// </summary>
    public interface IProgressMessagesView : IView<IProgressMessagesViewModel>
    {
    }
}
