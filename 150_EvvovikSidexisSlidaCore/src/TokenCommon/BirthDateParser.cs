/*
 * Parses a birth date string with SlidaDateTimeParser, drops the time of day and rejects dates
 * after today. TryParse returns that date or null, and IsValidBirthDate reports whether the result
 * is non-null.
 */
namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    using System;

    public class BirthDateParser
    {
        public static bool IsValidBirthDate(string dateTimeString)
        {
            var dateTimeResult = TryParseInternal(dateTimeString);
            return dateTimeResult != null;
        }

        public static DateTime? TryParse(string dateTimeString)
        {
            return TryParseInternal(dateTimeString);
        }

        private static DateTime? TryParseInternal(string dateTimeString)
        {
            var parsingResult = SlidaDateTimeParser.TryParseDateTime(dateTimeString, out var dateTime);
            if (!parsingResult)
            {
                return null;
            }

            var parsedDate = dateTime.Date;
            // Today passes because its midnight is never later than the current time, while
            // tomorrow or any later date returns null.
            if (parsedDate > DateTime.Now)
            {
                return null;
            }

            return parsedDate;
        }
    }
}
