namespace Evvovik.Presentation.Sidexis3GApp.Contracts
{
    /// <summary>
    /// The application's home view in the main content region; the layout manager resolves it by this interface.
    /// </summary>
    public interface IHomeView
    {
    }
}
