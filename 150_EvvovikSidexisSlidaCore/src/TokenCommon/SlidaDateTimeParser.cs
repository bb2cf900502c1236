using System;
using System.Globalization;

namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    public abstract class SlidaDateTimeParser
    {
        /// <summary>
        /// Parsing uses German culture, so month and day names and separators follow the "de"
        /// conventions for any culture-sensitive format parts.
        /// </summary>
        private static readonly CultureInfo _deCultureInfo = new CultureInfo("de");

        /// <summary>
        /// Order does not matter for TryParseExact; any one matching pattern succeeds. Two-digit
        /// years map to a century through the culture calendar's TwoDigitYearMax rule.
        /// </summary>
        private static readonly string[] _validBirthDayFormats =
        {
            "dd.MM.yyyy",
            "d.M.yyyy",
            "dd.MM.yy",
            "d.M.yy",
            "dd.MM.yyyy HH:mm:ss",
            "d.M.yyyy HH:mm:ss",
            "dd.MM.yy HH:mm:ss",
            "d.M.yy HH:mm:ss",
            "dd.MM.yyyy HH.mm.ss",
            "d.M.yyyy HH.mm.ss",
            "dd.MM.yy HH.mm.ss",
            "d.M.yy HH.mm.ss",
            "dd-MM-yyyy",
            "d-M-yyyy",
            "dd-MM-yy",
            "d-M-yy",
            "dd-MM-yyyy HH:mm:ss",
            "d-M-yyyy HH:mm:ss",
            "dd-MM-yy HH:mm:ss",
            "d-M-yy HH:mm:ss",
            "dd'/'MM'/'yyyy",
            "d'/'M'/'yyyy",
            "dd'/'MM'/'yy",
            "d'/'M'/'yy",
            "dd'/'MM'/'yyyy HH:mm:ss",
            "d'/'M'/'yyyy HH:mm:ss",
            "dd'/'MM'/'yy HH:mm:ss",
            "d'/'M'/'yy HH:mm:ss"
        };

        /// <summary>
        /// Tries to convert a token datetime string into a valid <see cref="DateTime"/>
        /// </summary>
        /// <param name="dateTimeString">The given datetime string in token format</param>
        /// <param name="dateTime">The parsed datetime</param>
        /// <returns>True, if the parsing was successful</returns>
        public static bool TryParseDateTime(string dateTimeString, out DateTime dateTime)
        {
            // Returns false with dateTime set to default on null or unmatched input; no exception
            // is thrown.
            return TryParseDateTimeInternal(dateTimeString, out dateTime);
        }

      /// <summary>
      /// Tries to convert a token datetime string into a valid <see cref="DateTime"/>
      /// </summary>
      /// <param name="dateString">The given date string in token format</param>
      /// <param name="timeString">The given time string in token format</param>
      /// <param name="dateTime">The parsed datetime</param>
      /// <returns>True, if the parsing was successful</returns>
      public static bool TryParseDateTime(string dateString, string timeString, out DateTime dateTime)
      {
        // The date and time are joined with a single space, so an empty time string leaves a
        // trailing space and matches no pattern, e.g. "01.02.2020 " fails.
        return TryParseDateTimeInternal($"{dateString} {timeString}", out dateTime);
      }

      private static bool TryParseDateTimeInternal(string dateTimeString, out DateTime dateTime)
      {
        // DateTimeStyles.None means leading or trailing whitespace is not allowed, and the result
        // has DateTimeKind.Unspecified.
        return DateTime.TryParseExact(dateTimeString, _validBirthDayFormats, _deCultureInfo, DateTimeStyles.None, out dateTime);
      }
    }
}
