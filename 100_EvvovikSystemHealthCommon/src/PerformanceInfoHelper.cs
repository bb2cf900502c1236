/*
 * Turns a PerformanceInfo into one display string. A non-empty Error wins over the time, and a
 * measured TimeNeeded is shown in milliseconds with two decimals, so 12.3456 ms reads "12.35 ms".
 * With neither, the result is an empty string.
 */
using Evvovik.SystemHealth.Contracts;

namespace Evvovik.SystemHealth.Common
{
    public abstract class PerformanceInfoHelper
    {
        public static string GetInfo(PerformanceInfo performanceInfo)
        {
            if (!string.IsNullOrEmpty(performanceInfo.Error))
            {
                return performanceInfo.Error;
            }

            if (performanceInfo.TimeNeeded != null)
            {
                var timeNeeded = performanceInfo.TimeNeeded.Value;
                return string.Format("{0:0.00} ms", timeNeeded.TotalMilliseconds);
            }

            return string.Empty;
        }
    }
}
