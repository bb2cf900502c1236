namespace Evvovik.Presentation.SiteManagement.Contracts
{
    /// <summary>
    /// The view model of the SiteSettings  page; the layout manager resolves it by this interface.
    /// </summary>
    public interface ISiteSettingsConfigViewModel
    {
    }
}
