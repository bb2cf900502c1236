/*
 * Parses raw string parameters into Transformed<T> results. A successful parse carries the value
 * and a failed one carries the parameter's name. A failure is raised only when Value is read,
 * which throws a 400 naming the failed parameters. SelectMany in TransformationMonad chains
 * conversions in query syntax so that all failed names are collected, and InRange adds a bound
 * check to an int result.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Evvovik.Api.AppServicesTools.Framework
{
    [Obsolete("Refactoring candidate")]
    public static class Transform
    {
        [Obsolete("Refactoring candidate")]
        public static Transformed<Guid> ToGuid(this string parameterValue, string parameterName)
        {
            Guid value;
            if (!Guid.TryParse(parameterValue, out value))
            {
                return Transformed<Guid>.Failed(parameterName);
            }
            return new Transformed<Guid>(value);
        }

        [Obsolete("Refactoring candidate")]
        public static Transformed<int> ToInt(this string parameterValue, string parameterName, int? defaultValue = null)
        {
            // The default applies only to null, empty or whitespace input; "abc" still fails even
            // when a default is given.
            if (String.IsNullOrWhiteSpace(parameterValue) && defaultValue.HasValue)
            {
                return new Transformed<int>(defaultValue.Value);
            }

            int value;
            // int.TryParse uses the current culture and fails on overflow, so "3000000000" fails.
            if (!int.TryParse(parameterValue, out value))
            {
                return Transformed<int>.Failed(parameterName);
            }
            return new Transformed<int>(value);
        }

        [Obsolete("Refactoring candidate")]
        public static Transformed<long> ToLong(this string parameterValue, string parameterName, int? defaultValue = null)
        {
            // Works like ToInt, but the default is an int widened to long.
            if (String.IsNullOrWhiteSpace(parameterValue) && defaultValue.HasValue)
            {
                return new Transformed<long>(defaultValue.Value);
            }

            long value;
            if (!long.TryParse(parameterValue, out value))
            {
                return Transformed<long>.Failed(parameterName);
            }
            return new Transformed<long>(value);
        }

        [Obsolete("Refactoring candidate")]
        public static Transformed<string> ToSearchString(this string parameterValue, string parameterName)
        {
            // Never fails: "  Foo " gives "foo", and blank input succeeds with a null value;
            // ToLower uses the current culture.
            if (!String.IsNullOrWhiteSpace(parameterValue))
            {
                return new Transformed<string>(parameterValue.Trim().ToLower());
            }
            return new Transformed<string>(null);
        }

        [Obsolete("Refactoring candidate")]
        public static Transformed<DateTime?> ToDateOptional(this string parameterValue, string parameterName)
        {
            // Blank input counts as success with null, not as a failure, which makes the parameter
            // optional.
            if (String.IsNullOrWhiteSpace(parameterValue))
            {
                return new Transformed<DateTime?>(null);
            }
            DateTime value;
            // The invariant culture makes parsing independent of the server's regional settings.
            if (!DateTime.TryParse(parameterValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
            {
                return Transformed<DateTime?>.Failed(parameterName);
            }
            return new Transformed<DateTime?>(value);
        }

        [Obsolete("Refactoring candidate")]
        public static Transformed<string> ToMappedValues(this string parameterValue, string parameterName, params Tuple<string, string>[] mappings)
        {
            // Matches Item1 ignoring case and returns Item2 of the first match; with the mapping
            // ("asc","ASC"), input "Asc" gives "ASC", and anything unmatched fails.
            var mapping = mappings.FirstOrDefault(mappingItem => string.Equals(mappingItem.Item1, parameterValue, StringComparison.InvariantCultureIgnoreCase));
            if (mapping == null)
            {
                return Transformed<string>.Failed(parameterName);
            }
            return new Transformed<string>(mapping.Item2);
        }

        [Obsolete("Refactoring candidate")]
        public static Transformed<int> ToKey(this string parameterValue, string parameterName)
        {
            int value;
            // Zero is a valid key; negatives such as "-1" fail.
            if (!int.TryParse(parameterValue, out value) || value < 0)
            {
                return Transformed<int>.Failed(parameterName);
            }
            return new Transformed<int>(value);
        }

        [Obsolete("Refactoring candidate")]
        public static Transformed<TEnum> ToEnum<TEnum>(this string parameterValue, string parameterName, TEnum defaultValue = default(TEnum))
            where TEnum : struct
        {
            if (string.IsNullOrWhiteSpace(parameterValue))
            {
                // Blank input succeeds with defaultValue, which is the enum's zero value unless
                // one is given.
                return new Transformed<TEnum>(defaultValue);
            }

            TEnum value;
            // This Enum.TryParse overload ignores case, so enum member names in any casing or
            // numeric strings can match.
            if (!Enum.TryParse(parameterValue, true, out value))
            {
                return Transformed<TEnum>.Failed(parameterName);
            }

            // A numeric string parses even when no member has that value, so "99" succeeds.
            return new Transformed<TEnum>(value);
        }

        [Obsolete("Refactoring candidate")]
        public static Transformed<int> InRange(this Transformed<int> valueToCheck, int minValue, int maxValue)
        {
            // An earlier failure passes through unchanged with its names.
            if (!valueToCheck.Success)
            {
                return valueToCheck;
            }

            // Bounds are inclusive: with 1 and 100, both 1 and 100 pass and 101 fails.
            if (valueToCheck.Value < minValue || valueToCheck.Value > maxValue)
            {
                return Transformed<int>.Failed(valueToCheck.FailedParameterNames.ToArray());
            }

            return valueToCheck;
        }
    }
}
