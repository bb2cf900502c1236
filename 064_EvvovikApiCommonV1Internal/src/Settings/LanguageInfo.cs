using Evvovik.Api.Common.V1.CoreServices;

namespace Evvovik.Api.Common.V1.Internal.Settings
{
    /// <summary>
    /// The first API version's language information: the second version's.
    /// </summary>
    internal class LanguageInfo : V2.Internal.Settings.LanguageInfo, ILanguageInfo
    {
    }
}
