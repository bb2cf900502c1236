using System;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Calendar calculations on dates.
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The number of whole calendar months from <paramref name="dateTime"/> to
        /// <paramref name="referenceTime"/>: a month counts once the reference has reached the same
        /// day of the month (and time of day). Negative when the reference lies before the date.
        /// </summary>
        public static int GetMonthDifference(this DateTime dateTime, DateTime referenceTime)
        {
            if (referenceTime < dateTime)
            {
                return -GetMonthDifference(referenceTime, dateTime);
            }

            int months = (referenceTime.Year - dateTime.Year) * 12 + referenceTime.Month - dateTime.Month;
            if (months > 0 && dateTime.AddMonths(months) > referenceTime)
            {
                months--;
            }

            return months;
        }
    }
}
