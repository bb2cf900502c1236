namespace Evvovik.Sidexis.Presentation.Common.Contracts.ProgressMessages
{
    /// <summary>
    /// Creates the progress messages view and registers it with the layout manager when it is built.
    /// </summary>
    public interface IProgressMessagesController
    {
    }
}
