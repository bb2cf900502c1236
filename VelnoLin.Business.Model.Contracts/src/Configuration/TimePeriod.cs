using System;

namespace VelnoLin.Business.Model.Contracts.Configuration
{
    /// <summary>
    /// A calendar period of days, months and years, as kept in configurations (for example the
    /// age thresholds of the last media).
    /// </summary>
    public class TimePeriod
    {
        public TimePeriod()
        {
        }

        public TimePeriod(int days, int months, int years)
        {
            Days = days;
            Months = months;
            Years = years;
        }

        public int Days { get; set; }

        public int Months { get; set; }

        public int Years { get; set; }

        /// <summary>
        /// The point in time this period after <paramref name="start"/>.
        /// </summary>
        public DateTime AddTo(DateTime start)
        {
            return start.AddYears(Years).AddMonths(Months).AddDays(Days);
        }

        /// <summary>
        /// True if <paramref name="end"/> lies in this period counted from <paramref name="start"/>,
        /// that is not before start and before start plus the period.
        /// </summary>
        public bool IsBetween(DateTime start, DateTime end)
        {
            return end >= start && end < AddTo(start);
        }

        public override string ToString()
        {
            return $"{Years}y {Months}m {Days}d";
        }
    }
}
