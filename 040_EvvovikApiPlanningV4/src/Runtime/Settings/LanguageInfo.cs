/*
 * Captures the constructing thread's UI culture as UserCulture and its formatting culture as
 * SystemCulture; later culture changes are not reflected.
 */
using System.Globalization;

namespace Evvovik.Api.Planning.V4.Runtime.Settings
{
    public sealed class LanguageInfo
    {
        internal LanguageInfo()
        {
            UserCulture = CultureInfo.CurrentUICulture;
            SystemCulture = CultureInfo.CurrentCulture;
        }

        public CultureInfo UserCulture { get; private set; }
        public CultureInfo SystemCulture { get; private set; }
    }
}
