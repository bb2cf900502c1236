using System;
using System.Globalization;
using System.Linq;
using System.Windows.Media.Imaging;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts.Configuration;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Api.Common.V2.CoreServices;

namespace Evvovik.Api.Common.V2.Internal.Settings
{
    /// <summary>
    /// Reads the system settings afresh on every call, so add-ons see changes made since.
    /// </summary>
    internal class SystemSettingsService : ISystemSettingsService
    {
        private readonly Func<ISystemSettings> _createSettings;

        public SystemSettingsService(Func<ISystemSettings> createSettings)
        {
            _createSettings = createSettings ?? throw new ArgumentNullException(nameof(createSettings));
        }

        public ISystemSettings GetSettings()
        {
            // A new settings object on every call; nothing is cached here.
            return _createSettings();
        }
    }

    /// <summary>
    /// The settings as they were when this instance was built.
    /// </summary>
    internal class SystemSettings : ISystemSettings
    {
        public SystemSettings(ILanguageInfo languageInfo, ISiteInfo siteInfo, IDentalInfo dentalInfo, IHipaaInfo hipaaInfo, ILoggerService loggerService)
        {
            LanguageInfo = languageInfo;
            SiteInfo = siteInfo;
            DentalInfo = dentalInfo;
            HipaaInfo = hipaaInfo;
            // The log directory is read once; a later change shows only in a newly built instance.
            LoggerDefaultOutputDirectory = loggerService.GetLoggerDefaultOutputDirectory();
        }

        public ILanguageInfo LanguageInfo { get; }

        public ISiteInfo SiteInfo { get; }

        public IDentalInfo DentalInfo { get; }

        public IHipaaInfo HipaaInfo { get; }

        public string LoggerDefaultOutputDirectory { get; }
    }

    /// <summary>
    /// The user culture is the UI culture of the building thread, the system culture its formatting culture.
    /// </summary>
    internal class LanguageInfo : ILanguageInfo
    {
        public LanguageInfo()
        {
            // Both cultures come from the thread running the constructor, so an instance built on
            // another thread carries that thread's cultures.
            UserCulture = CultureInfo.CurrentUICulture;
            SystemCulture = CultureInfo.CurrentCulture;
        }

        public CultureInfo UserCulture { get; }

        public CultureInfo SystemCulture { get; }
    }

    /// <summary>
    /// The site's address data, logo and report header as configured; FormattedInfo is the header
    /// layout filled with the site's data, one line per line of the layout.
    /// </summary>
    internal class SiteInfo : ISiteInfo
    {
        public SiteInfo(ISiteManager siteManager)
        {
            var site = siteManager.LoadConfiguration();
            // Without a site configuration every property stays null, FormattedInfo too.
            if (site == null)
            {
                return;
            }

            Name = site.Name;
            AdditionalInfo = site.AdditionalInfo;
            Street = site.Street;
            Zip = site.Zip;
            City = site.City;
            Country = site.Country;
            Phone = site.Phone;
            Fax = site.Fax;
            EMail = site.EMail;
            WebAddress = site.WebAddress;
            Logo = site.Logo;
            Format = site.Format;
            // A null line list gives an empty string; lines "A" and "B" give "A", a line break,
            // then "B".
            FormattedInfo = string.Join(Environment.NewLine, site.FormattedSiteInfo ?? Enumerable.Empty<string>());
        }

        public string Name { get; }
        public string AdditionalInfo { get; }
        public string Street { get; }
        public string Zip { get; }
        public string City { get; }
        public string Country { get; }
        public string Phone { get; }
        public string Fax { get; }
        public string EMail { get; }
        public string WebAddress { get; }
        public BitmapSource Logo { get; }
        public string Format { get; }
        public string FormattedInfo { get; }
    }

    internal class DentalInfo : IDentalInfo
    {
        public DentalInfo(ISiteManager siteManager)
        {
            // Both flags are copied as the site manager reports them; nothing here keeps them
            // mutually exclusive.
            IsDentalChartFdi = siteManager.IsDentalChartFDI;
            IsDentalChartAda = siteManager.IsDentalChartADA;
        }

        public bool IsDentalChartFdi { get; }

        public bool IsDentalChartAda { get; }
    }

    /// <summary>
    /// Which patient data the HIPAA configuration lets be shown.
    /// </summary>
    internal class HipaaInfo : IHipaaInfo
    {
        public HipaaInfo(IHipaaConfigurationGateway hipaaConfigurationGateway)
        {
            var configuration = hipaaConfigurationGateway.GetHipaaConfiguration();
            // Without a HIPAA configuration every Show flag stays false.
            if (configuration == null)
            {
                return;
            }

            ShowCardId = configuration.ShowCardId;
            ShowLastName = configuration.ShowLastName;
            ShowFirstName = configuration.ShowFirstName;
            ShowBirthDate = configuration.ShowBirthDate;
            ShowPatientImage = configuration.ShowPatientImage;
        }

        public bool ShowCardId { get; }
        public bool ShowLastName { get; }
        public bool ShowFirstName { get; }
        public bool ShowBirthDate { get; }
        public bool ShowPatientImage { get; }
    }
}
