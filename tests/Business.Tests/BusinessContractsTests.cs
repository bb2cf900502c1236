using System;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.PatientManagement.Contracts;
using Xunit;

namespace Business.Tests
{
    public class BusinessContractsTests
    {
        // The last-media thresholds are (0,0,0), (0,3,0) and (0,0,1): days, months, years.
        [Theory]
        [InlineData(1, false, true, true)]
        [InlineData(5, false, false, true)]
        [InlineData(24, false, false, false)]
        public void TimePeriod_IsBetween_TellsWhetherTheRecordLiesWithinThePeriod(int monthsAgo, bool inNone, bool inThreeMonths, bool inOneYear)
        {
            var now = new DateTime(2024, 6, 15);
            // AddMonths keeps the day of month, so a record 5 months back lies past the
            // three-month period but inside the one-year one.
            var recordDate = now.AddMonths(-monthsAgo);

            Assert.Equal(inNone, new TimePeriod(0, 0, 0).IsBetween(recordDate, now));
            Assert.Equal(inThreeMonths, new TimePeriod(0, 3, 0).IsBetween(recordDate, now));
            Assert.Equal(inOneYear, new TimePeriod(0, 0, 1).IsBetween(recordDate, now));
        }

        [Fact]
        public void TimePeriod_IsBetween_IsFalseForAnEndBeforeTheStart()
        {
            var start = new DateTime(2024, 6, 15);

            // The one-day gap is well within ten days, so the result rests on the end lying before
            // the start.
            Assert.False(new TimePeriod(10, 0, 0).IsBetween(start, start.AddDays(-1)));
        }

        [Theory]
        [InlineData("Anna", "Berg", true, true)]
        [InlineData("", "Berg", true, false)]
        [InlineData("Anna", null, true, false)]
        [InlineData("Anna", "Berg", false, false)]
        public void PatientImportInfo_IsValid_NeedsBothNamesAndTheBirthDate(string firstName, string lastName, bool hasBirthDate, bool expected)
        {
            var info = new PatientImportInfo(firstName, lastName, hasBirthDate ? new DateTime(1980, 1, 2) : (DateTime?)null);

            Assert.Equal(expected, info.IsValid());
        }
    }
}
