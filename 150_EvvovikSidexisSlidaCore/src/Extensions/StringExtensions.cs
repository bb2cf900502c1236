/*
 * Shortens and cleans strings and formats dates and times into fixed, culture-independent text for
 * Slida fields. Reason strings go through newline replacement and then TryLimitAndFillRight, so
 * the result is at most 31 characters.
 */
#region Usings

using System;
using System.Globalization;
using System.Linq;
using Evvovik.Sidexis.SlidaCore.TokenCommon;

#endregion

#pragma warning disable 1591

// ReSharper disable once CheckNamespace
namespace Evvovik.Sidexis.SlidaCore.Extensions
{
    public static partial class StringExtensions
    {
        public static string Limit(this string content, int length)
        {
            // The length check runs before the null check, so a negative length throws even when
            // the content is null.
            if (length < 0) throw new ArgumentOutOfRangeException(nameof(length));
            if (string.IsNullOrEmpty(content)) return content;

            return content.Substring(0, Math.Min(length, content.Length));

        }
        public static string TryLimitAndFillRight(this string content, int limitLength, int rightFillLength, char fillChar)
        {
            if (string.IsNullOrEmpty(content)) return null;
            if (limitLength < 0) throw new ArgumentOutOfRangeException(nameof(limitLength));
            if (rightFillLength < 0) throw new ArgumentOutOfRangeException(nameof(rightFillLength));

            if (rightFillLength > limitLength)
            {
                throw new ArgumentOutOfRangeException(nameof(rightFillLength));
            }
            // A string over the limit keeps limitLength minus rightFillLength characters, then
            // gets the fill appended, giving exactly limitLength characters. For example, 40
            // characters with 31, 3 and '.' gives 28 characters plus "...". Strings at or under
            // the limit come back unchanged, with no padding.
            if (content.Length > limitLength)
            {
                return content.Substring(0, limitLength - rightFillLength) + new string(fillChar, rightFillLength);
            }
            
            return content;
        }
        /// <summary>
        /// Very slow implementation, but fast enough for a few characters.
        /// </summary>
        /// <param name="sourceString">string to be filtered</param>
        /// <returns>string without invalid characters</returns>
        public static string FilterInvalidChars(this string sourceString)
        {
            if (sourceString == null)
                return null;
            // Drops every character below code 32, which includes tab, carriage return and line
            // feed.
            return String.Concat(sourceString.Where(c => c >= 32));
        }

        public static string ToSlidaDateString(this DateTime dateTime)
        {
            // The invariant culture keeps the dots and digits fixed whatever the thread culture
            // is.
            return dateTime.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
        }

        public static string ToSlidaTimeString(this DateTime dateTime)
        {
            return dateTime.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static string TryGetSlidaCompliantReason(this string xgReasonString)
        {
            if (string.IsNullOrEmpty(xgReasonString)) return SlidaField.defaultValue;

            // Newlines are replaced before truncating, so each counts as one space toward the
            // 31-character limit.
            return xgReasonString.Replace(Environment.NewLine, " ").TryLimitAndFillRight(31, 3, '.') ?? SlidaField.defaultValue;
        }
    }
}
