namespace Evvovik.Business.MediaWorkspaceNavigation.Contracts
{
    /// <summary>
    /// The business component behind the workspace navigation view model (its model).
    /// </summary>
    public interface IMediaWorkspaceNavigationManager
    {
    }
}
