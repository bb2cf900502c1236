using System;
using Evvovik.Sidexis.Common.Resources.Properties;
using Evvovik.Sidexis.Presentation.Common.Extensions;
using Xunit;

namespace Presentation.Tests
{
    public class TimePeriodLocalizerTests
    {
        /// <summary>
        /// A fixed reference, so results do not depend on the clock.
        /// </summary>
        private static readonly DateTime Reference = new DateTime(2024, 6, 15, 10, 0, 0);

        [Fact]
        public void Periods_are_counted_in_calendar_days_months_and_rounded_years()
        {
            // Yesterday late evening is one calendar day, though fewer than 24 hours passed.
            Assert.Equal(TimePeriodResources.TodayText, TimePeriodLocalizer.GetPeriodUntilNow(new DateTime(2024, 6, 15, 0, 5, 0), Reference));
            Assert.Equal(TimePeriodResources.SingleDayText, TimePeriodLocalizer.GetPeriodUntilNow(new DateTime(2024, 6, 14, 23, 59, 0), Reference));
            // May 26 to June 15 is 20 calendar days.
            Assert.Equal(string.Format(TimePeriodResources.DaysText, "20"), TimePeriodLocalizer.GetPeriodUntilNow(new DateTime(2024, 5, 26), Reference));

            // The same day one month earlier counts as a single month.
            Assert.Equal(TimePeriodResources.SingleMonthText, TimePeriodLocalizer.GetPeriodUntilNow(new DateTime(2024, 5, 15), Reference));
            Assert.Equal(string.Format(TimePeriodResources.MonthsText, "10"), TimePeriodLocalizer.GetPeriodUntilNow(new DateTime(2023, 8, 15), Reference));

            // 11 months and 23 months round up to the next year; 14 months stay one year.
            Assert.Equal(string.Format(TimePeriodResources.SingleYearText, "1"), TimePeriodLocalizer.GetPeriodUntilNow(new DateTime(2023, 7, 15), Reference));
            // 14 months.
            Assert.Equal(string.Format(TimePeriodResources.SingleYearText, "1"), TimePeriodLocalizer.GetPeriodUntilNow(new DateTime(2023, 4, 15), Reference));
            // 23 months.
            Assert.Equal(string.Format(TimePeriodResources.YearsText, "2"), TimePeriodLocalizer.GetPeriodUntilNow(new DateTime(2022, 7, 15), Reference));
        }

        [Fact]
        public void A_date_after_the_reference_is_shown_as_its_timestamp()
        {
            var future = new DateTime(2024, 6, 16, 8, 30, 0);

            // Formatted with the current culture on both sides, so the test holds on any machine
            // culture.
            Assert.Equal(future.ToString(System.Threading.Thread.CurrentThread.CurrentCulture), TimePeriodLocalizer.GetPeriodUntilNow(future, Reference));
        }
    }
}
