using System.Globalization;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core;

namespace Evvovik.Api.Planning.V5.Runtime.Settings
{
    /// <summary>
    /// POCO class containing language information.
    /// </summary>
    public sealed class LanguageInfo
    {
        private readonly CultureInfo _userCulture;
        private readonly CultureInfo _systemCulture;

        /// <summary>
        /// Initializes a new instance of the <see cref="LanguageInfo"/> class.
        /// </summary>
        internal LanguageInfo()
        {
            // Both cultures are captured once, at construction, from the calling thread. A later
            // change to the thread's cultures does not reach an instance that already exists.
            _userCulture = System.Globalization.CultureInfo.CurrentUICulture;
            // The user culture comes from the UI culture and the system culture from the
            // formatting culture, so the two can differ on the same thread.
            _systemCulture = CultureInfo.CurrentCulture;
        }

        /// <summary>
        /// Gets the culture information for the current user.
        /// </summary>
        public CultureInfo UserCulture
        {
            get
            {
                return _userCulture;
            }
        }

        /// <summary>
        /// Gets the culture information for the system/machine.
        /// </summary>
        public CultureInfo SystemCulture
        {
            get
            {
                return _systemCulture;
            }
        }
    }
}
