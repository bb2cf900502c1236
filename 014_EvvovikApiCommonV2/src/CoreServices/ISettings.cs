using System.Globalization;
using System.Windows.Media.Imaging;

namespace Evvovik.Api.Common.V2.CoreServices
{
    /// <summary>
    /// Represents the global settings container.
    /// </summary>
    public interface ISystemSettingsService
    {
        /// <summary>
        /// Gets the effective system settings regarding the device we are running on.
        /// </summary>
        /// <returns>An <see cref="ISystemSettings"/> instance.</returns>
        /// <remarks>
        /// The Idea behind the method is to provide a way to access settings lazily, so the Application Services
        /// don't have to send all possible data upon application start and instead host implementors can decide
        /// when they need each value.
        /// </remarks>
        ISystemSettings GetSettings();
    }

    /// <summary>
    /// Stores info about the currently active Language.
    /// </summary>
    public interface ILanguageInfo
    {
        /// <summary>
        /// The current user interface language.
        /// </summary>
        CultureInfo UserCulture { get; }

        /// <summary>
        /// The language Settings are always stored in en-US.
        /// </summary>
        CultureInfo SystemCulture { get; }
    }

    /// <summary>
    /// Stores infos about the attribution of the current station.
    /// </summary>
    public interface ISiteInfo
    {
        /// <summary>
        /// Name of the site.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Additional informations.
        /// </summary>
        string AdditionalInfo { get; }

        /// <summary>
        /// Street.
        /// </summary>
        string Street { get; }

        /// <summary>
        /// Zip code.
        /// </summary>
        string Zip { get; }

        /// <summary>
        /// City.
        /// </summary>
        string City { get; }

        /// <summary>
        /// Country.
        /// </summary>
        string Country { get; }

        /// <summary>
        /// Phone.
        /// </summary>
        string Phone { get; }

        /// <summary>
        /// Fax.
        /// </summary>
        string Fax { get; }

        /// <summary>
        /// EMail.
        /// </summary>
        string EMail { get; }

        /// <summary>
        /// Web address.
        /// </summary>
        string WebAddress { get; }

        /// <summary>
        /// The logo image.
        /// </summary>
        BitmapSource Logo { get; }

        /// <summary>
        /// The format.
        /// </summary>
        string Format { get; }

        /// <summary>
        /// The formatted data will return in the following format:
        /// Format %N <= Name
        /// Format %A <= AdditionalInfo
        /// Format %S <= Street
        /// Format %Z <= Zip
        /// Format %C <= City
        /// Format %O <= Country
        /// Format %T <= Phone
        /// Format %F <= Fax
        /// Format %E <= EMail
        /// Format %W <= WebAddress
        /// Format %L <= Logo
        /// </summary>
        /// <remarks>Inside the format use “\n” for a line break “\N” (upper case) for a line break with carriage return, “%%” for a “%” and “\\” for a “\”</remarks>
        string FormattedInfo { get; }
    }

    /// <summary>
    /// Class <see cref="IDentalInfo"/> describes the presentation
    /// of teeth in de Sidexis software.
    /// </summary>
    public interface IDentalInfo
    {
        /// <summary>
        /// FDI representation of teeth.
        /// </summary>
        bool IsDentalChartFdi { get; }

        /// <summary>
        /// ADA representation of teeth.
        /// </summary>
        bool IsDentalChartAda { get; }
    }

    /// <summary>
    /// Class <see cref="IHipaaInfo"/> describes the presentation
    /// of patient details in de Sidexis software.
    /// </summary>
    public interface IHipaaInfo
    {
        /// <summary>
        /// Show inside.
        /// </summary>
        bool ShowCardId { get; }

        /// <summary>
        /// Show lastname.
        /// </summary>
        bool ShowLastName { get; }

        /// <summary>
        /// Show firstname.
        /// </summary>
        bool ShowFirstName { get; }

        /// <summary>
        /// Show birthday.
        /// </summary>
        bool ShowBirthDate { get; }

        /// <summary>
        /// Show image.
        /// </summary>        
        bool ShowPatientImage { get; }
    }

    /// <summary>
    /// Groups the <see cref="SidexisSettings"/> sections into a container object.
    /// </summary>
    public interface ISystemSettings
    {
        /// <summary>
        /// Current UI language settings.
        /// </summary>
        ILanguageInfo LanguageInfo { get; }

        /// <summary>
        /// Information about the printer configuration of this station.
        /// </summary>
        ISiteInfo SiteInfo { get; }

        /// <summary>
        /// Dental Presentation.
        /// </summary>
        IDentalInfo DentalInfo { get; }

        /// <summary>
        /// HIPAA info.
        /// </summary>
        IHipaaInfo HipaaInfo { get; }

        /// <summary>
        /// The default output directory for the logger.
        /// </summary>
        string LoggerDefaultOutputDirectory { get; }
    }
}
