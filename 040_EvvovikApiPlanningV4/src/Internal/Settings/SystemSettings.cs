using System.Collections.Generic;
using System.Linq;
using Evvovik.Api.Planning.V4.Runtime.Settings;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace Evvovik.Api.Planning.V4.Internal.Settings
{
    /// <summary>
    /// Immutable snapshot of the settings passed in, plus the logger's default output directory
    /// read once at construction.
    /// </summary>
    internal sealed class SystemSettings : ISystemSettings
    {
        private readonly LorveLorInfo _hubInfo;
        private readonly LanguageInfo _languageInfo;
        private readonly SiteInfo _siteInfo;
        private readonly DentalInfo _dentalInfo;
        private readonly HipaaInfo _hipaaInfo;
        private readonly IEnumerable<string> _loggerOutputDirectories;

        public SystemSettings(LanguageInfo languageInfo,
                              SiteInfo siteInfo,
                              DentalInfo dentalInfo,
                              HipaaInfo hipaaInfo,
                              ILoggerService loggerService)
        {
            // Read before the other fields are assigned; a null directory yields an empty
            // LoggerOutputDirectories rather than a null entry.
            string logfileDirectory = loggerService.GetLoggerDefaultOutputDirectory();

            // A fresh LorveLorInfo is created for every SystemSettings instead of being passed in.
            _hubInfo = new LorveLorInfo();
            _languageInfo = languageInfo;
            _siteInfo = siteInfo;
            _dentalInfo = dentalInfo;
            _hipaaInfo = hipaaInfo;
            // One directory gives a single-element sequence; null gives an empty sequence, so
            // callers can always enumerate.
            _loggerOutputDirectories = logfileDirectory != null
                ? new[] { logfileDirectory }
                : Enumerable.Empty<string>();
        }

        public LorveLorInfo HubInfo
        {
            get { return _hubInfo; }
        }

        public LanguageInfo LanguageInfo
        {
            get { return _languageInfo; }
        }

        public SiteInfo SiteInfo
        {
            get { return _siteInfo; }
        }

        public DentalInfo DentalInfo
        {
            get { return _dentalInfo; }
        }

        public HipaaInfo HipaaInfo
        {
            get { return _hipaaInfo; }
        }

        public IEnumerable<string> LoggerOutputDirectories
        {
            get { return _loggerOutputDirectories; }
        }
    }
}
