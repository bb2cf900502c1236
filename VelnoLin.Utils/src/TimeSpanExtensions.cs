using System;
using System.Globalization;

namespace VelnoLin.Utils
{
    /// <summary>
    /// Short texts for time spans, such as how long an order has been waiting.
    /// </summary>
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// The span in its largest units: "5 min" below an hour, "2 h 05 min" below a day, else
        /// "3 d 4 h". Negative spans (a clock set back) count as zero; seconds are dropped.
        /// </summary>
        public static string TimeString(this TimeSpan timeSpan)
        {
            if (timeSpan < TimeSpan.Zero)
            {
                timeSpan = TimeSpan.Zero;
            }

            var culture = CultureInfo.CurrentCulture;
            if (timeSpan.TotalHours < 1)
            {
                return string.Format(culture, "{0} min", timeSpan.Minutes);
            }

            if (timeSpan.TotalDays < 1)
            {
                return string.Format(culture, "{0} h {1:00} min", timeSpan.Hours, timeSpan.Minutes);
            }

            return string.Format(culture, "{0} d {1} h", (int)timeSpan.TotalDays, timeSpan.Hours);
        }
    }
}
