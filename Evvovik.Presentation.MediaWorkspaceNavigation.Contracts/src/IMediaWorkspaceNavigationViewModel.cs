namespace Evvovik.Presentation.MediaWorkspaceNavigation.Contracts
{
    /// <summary>
    /// The viewmodel of the media workspace navigation panel; the layout manager resolves it by this interface.
    /// </summary>
    public interface IMediaWorkspaceNavigationViewModel
    {
        /// <summary>
        /// The panel title, with the number of open workspaces.
        /// </summary>
        string Title { get; }
    }
}
