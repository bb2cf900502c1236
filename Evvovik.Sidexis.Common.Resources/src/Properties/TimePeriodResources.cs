namespace Evvovik.Sidexis.Common.Resources.Properties
{
    /// <summary>
    ///   Texts of the time passed since a date (today, days, months, years ago). No localized
    ///   resource table of these texts is at hand, so the English texts are given here; the
    ///   texts with a count take it as format argument {0}.
    /// </summary>
    public class TimePeriodResources
    {
        internal TimePeriodResources()
        {
        }

        public static string TodayText => "Today";

        public static string SingleDayText => "1 day ago";

        public static string DaysText => "{0} days ago";

        public static string SingleMonthText => "1 month ago";

        public static string MonthsText => "{0} months ago";

        public static string SingleYearText => "{0} year ago";

        public static string YearsText => "{0} years ago";
    }
}
