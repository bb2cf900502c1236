using System.IO;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Shell.Contracts.Settings;

namespace Evvovik.Business.SiteManagement.Contracts
{
    /// <summary>
    /// The model of the site settings page: the site's address data and its logo.
    /// </summary>
    public interface ISiteSettingsConfigModel
    {
        /// <summary>
        /// The content used for the settings category.
        /// </summary>
        IContent Content { get; set; }

        /// <summary>
        /// Gets or sets the name of the site's logo file; set only while the last assigned logo was accepted.
        /// </summary>
        string LogoFilename { get; set; }

        /// <summary>
        /// Gets or sets the logo stream not yet saved.
        /// </summary>
        Stream TransientLogo { get; set; }

        /// <summary>
        /// Gets the path of the site configuration file.
        /// </summary>
        string SiteConfigPath { get; }

        /// <summary>
        /// Gets the site configuration being edited.
        /// </summary>
        ISiteModel SiteConfiguration { get; }
    }
}
