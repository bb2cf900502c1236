using System.Collections.ObjectModel;

namespace Evvovik.Presentation.SiteManagement.Contracts
{
    /// <summary>
    /// The view model of the SiteSettings  page; the layout manager resolves it by this interface.
    /// </summary>
    public interface ISiteSettingsConfigViewModel
    {
        /// <summary>
        /// The components of the four header lines, first line first.
        /// </summary>
        ObservableCollection<HeaderInfoComponent> Row0 { get; }

        ObservableCollection<HeaderInfoComponent> Row1 { get; }

        ObservableCollection<HeaderInfoComponent> Row2 { get; }

        ObservableCollection<HeaderInfoComponent> Row3 { get; }
    }
}
