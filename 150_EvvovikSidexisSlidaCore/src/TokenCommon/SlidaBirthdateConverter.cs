/*
 * Formats a birth date as dd.MM.yyyy and treats null and 01.01.1880 alike: both give "01.01.1880",
 * or an empty string when isXRayControlBook is true. Any other date is formatted as given.
 */
using System;

namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    public class SlidaBirthdateConverter
    {
        public static string ConvertToString(DateTime? birthDateTime, bool isXRayControlBook = false)
        {
            return birthDateTime == null
                ? isXRayControlBook ? string.Empty : new DateTime(1880, 1, 1).ToString("dd.MM.yyyy")
                : birthDateTime.Value.Day == 1 && birthDateTime.Value.Month == 1 && birthDateTime.Value.Year == 1880
                    ? isXRayControlBook ? string.Empty : birthDateTime.Value.ToString("dd.MM.yyyy")
                    : birthDateTime.Value.ToString("dd.MM.yyyy");
        }
    }
}
