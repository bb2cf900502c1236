using System.Collections.Generic;

namespace Evvovik.Api.Planning.V4.Runtime.Settings
{
    /// <summary>
    /// The system settings an extension may read: language, site, dental, HIPAA and hub settings and where the
    /// program logs.
    /// </summary>
    public interface ISystemSettings
    {
        LorveLorInfo HubInfo { get; }

        LanguageInfo LanguageInfo { get; }

        SiteInfo SiteInfo { get; }

        DentalInfo DentalInfo { get; }

        HipaaInfo HipaaInfo { get; }

        IEnumerable<string> LoggerOutputDirectories { get; }
    }
}
