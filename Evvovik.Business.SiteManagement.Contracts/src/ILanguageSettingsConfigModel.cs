using System.Collections.Generic;
using System.Globalization;
using VelnoLin.Shell.Contracts.Settings;

namespace Evvovik.Business.SiteManagement.Contracts
{
    /// <summary>
    /// The model of the language settings page: the user's UI culture.
    /// </summary>
    public interface ILanguageSettingsConfigModel
    {
        /// <summary>
        /// The content used for the settings category.
        /// </summary>
        IContent Content { get; set; }

        /// <summary>
        /// Gets or sets the culture chosen by the user; saved with the settings.
        /// </summary>
        CultureInfo SelectedUserLanguage { get; set; }

        /// <summary>
        /// Gets the cultures the user can choose from.
        /// </summary>
        IReadOnlyList<CultureInfo> AvailableCultures { get; }

        /// <summary>
        /// Gets the available culture matching <paramref name="preferredCulture"/>, or null.
        /// </summary>
        CultureInfo GetSupportedCulture(CultureInfo preferredCulture);
    }
}
