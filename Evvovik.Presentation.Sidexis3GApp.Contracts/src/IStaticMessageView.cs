namespace Evvovik.Presentation.Sidexis3GApp.Contracts
{
    /// <summary>
    /// The static message line of the application; the application module resolves it by this interface.
    /// </summary>
    public interface IStaticMessageView
    {
    }
}
