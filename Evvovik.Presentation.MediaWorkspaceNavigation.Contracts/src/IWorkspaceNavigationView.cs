namespace Evvovik.Presentation.MediaWorkspaceNavigation.Contracts
{
    /// <summary>
    /// The view of the workspace navigation; the layout manager resolves it by this interface.
    /// </summary>
    public interface IWorkspaceNavigationView
    {
    }
}
