namespace Evvovik.Presentation.Sidexis3GApp.Contracts
{
    /// <summary>
    /// The company logo in the top bar; the application module resolves it by this interface.
    /// </summary>
    public interface ICompanyLogoView
    {
    }
}
