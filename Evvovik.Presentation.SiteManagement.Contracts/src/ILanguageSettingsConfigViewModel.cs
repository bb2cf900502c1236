namespace Evvovik.Presentation.SiteManagement.Contracts
{
    /// <summary>
    /// The view model of the LanguageSettings  page; the layout manager resolves it by this interface.
    /// </summary>
    public interface ILanguageSettingsConfigViewModel
    {
    }
}
