using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Api.Common.V1.CoreServices;

namespace Evvovik.Api.Common.V1.Internal.Settings
{
    /// <summary>
    /// The first API version's system settings: the second version's, made of the first version's parts.
    /// </summary>
    internal class SystemSettings : V2.Internal.Settings.SystemSettings, ISystemSettings
    {
        public SystemSettings(ILanguageInfo languageInfo, ISiteInfo siteInfo, IDentalInfo dentalInfo, IHipaaInfo hipaaInfo, ILoggerService loggerService)
            : base(languageInfo, siteInfo, dentalInfo, hipaaInfo, loggerService)
        {
        }
    }
}
