namespace Evvovik.Presentation.HomeScreen.Contracts
{
    /// <summary>
    /// The home screen view; the layout manager resolves it by this interface.
    /// </summary>
    public interface IHomeScreenView
    {
        IHomeScreenViewModel ViewModel { get; }
    }
}
