using System;

namespace Evvovik.Sidexis.Presentation.Common.Extensions
{
    /// <summary>
    /// Extension form of <see cref="TimePeriodLocalizer"/> for date values.
    /// </summary>
    public static class TimePeriodExtensions
    {
        /// <summary>
        /// The localized period from <paramref name="dateTime"/> until now (e.g. "3 days ago").
        /// </summary>
        public static string GetPeriodUntilNow(this DateTime dateTime)
        {
            return TimePeriodLocalizer.GetPeriodUntilNow(dateTime);
        }
    }
}
