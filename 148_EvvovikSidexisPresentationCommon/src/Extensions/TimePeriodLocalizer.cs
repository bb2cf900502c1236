/*
 * Turns a past moment into a localized "how long ago" text from resource strings: days within the
 * first month, then months, then whole years. The one-argument overload measures against the
 * current local time, and the two-argument overload takes the reference time explicitly, which
 * makes results repeatable. Numbers are inserted into the resource formats with invariant-culture
 * digits.
 */
using System;
using System.Globalization;
using System.Threading;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Common.Resources.Properties;

namespace Evvovik.Sidexis.Presentation.Common.Extensions
{
    public abstract class TimePeriodLocalizer
    {
        #region Public Methods

        public static string GetPeriodUntilNow(DateTime dateTime)
        {
            return GetPeriodUntilNow(dateTime: dateTime, referenceTime: DateTime.Now);
        }

        public static string GetPeriodUntilNow(DateTime dateTime, DateTime referenceTime)
        {
            // The month count comes from the GetMonthDifference extension and drives every branch
            // except the future-time case.
            int monthDifference = dateTime.GetMonthDifference(referenceTime: referenceTime);
            string result;
            if (referenceTime < dateTime)
            {
                // A time later than the reference gets no relative wording and is printed as a
                // date in the current thread's culture.
                result = dateTime.ToString(provider: Thread.CurrentThread.CurrentCulture);
            }
            else if (monthDifference < 1)
            {
                // Only calendar dates are compared, so yesterday at 23:59 against today at 00:01
                // gives 1 and SingleDayText.
                int totalDays = (int)referenceTime.Date.Subtract(value: dateTime.Date).TotalDays;
                switch (totalDays)
                {
                    case 0:
                        result = TimePeriodResources.TodayText;
                        break;
                    case 1:
                        result = TimePeriodResources.SingleDayText;
                        break;
                    default:
                        result = string.Format(format: TimePeriodResources.DaysText, arg0: totalDays.ToString(provider: CultureInfo.InvariantCulture));
                        break;
                }
            }
            else if (monthDifference < 11)
            {
                // This branch covers 1 to 10 months, and only exactly one month uses the singular
                // text.
                result = monthDifference switch
                {
                    1 => TimePeriodResources.SingleMonthText,
                    _ => string.Format(format: TimePeriodResources.MonthsText, arg0: monthDifference.ToString(provider: CultureInfo.InvariantCulture)),
                };
            }
            else if (monthDifference % 12 < 11)
            {
                // A remainder of 0 to 10 months is dropped, so 14 months gives 1 year and 35
                // months gives 2.
                int years = monthDifference / 12;
                string format = years switch
                {
                    1 => TimePeriodResources.SingleYearText,
                    _ => TimePeriodResources.YearsText,
                };
                result = string.Format(format: format, arg0: years.ToString(provider: CultureInfo.InvariantCulture));
            }
            else
            {
                // A remainder of 11 months rounds up, so 11 months gives 1 year and 23 months
                // gives 2 instead of 1.
                int years = monthDifference / 12 + 1;
                string format = years switch
                {
                    1 => TimePeriodResources.SingleYearText,
                    _ => TimePeriodResources.YearsText,
                };
                result = string.Format(format: format, arg0: years.ToString(provider: CultureInfo.InvariantCulture));
            }
            return result;
        }

        #endregion
    }
}
