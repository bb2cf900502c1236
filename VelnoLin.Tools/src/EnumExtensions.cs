using System;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Conversions between strings and enum values.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Parses <paramref name="value"/> as a name (case-insensitive) or number of <typeparamref name="TEnum"/>.
        /// Throws <see cref="ArgumentNullException"/> for null and <see cref="ArgumentException"/> when the
        /// text names no member of the enum.
        /// </summary>
        public static TEnum ToEnum<TEnum>(this string value) where TEnum : struct
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            if (!Enum.TryParse(value.Trim(), true, out TEnum result) || !IsDefinedOrFlags(result))
            {
                throw new ArgumentException($"'{value}' is no value of {typeof(TEnum).Name}.", nameof(value));
            }

            return result;
        }

        /// <summary>As <see cref="ToEnum{TEnum}(string)"/> but returns <paramref name="defaultValue"/> when the text is null, empty or no member.</summary>
        public static TEnum ToEnum<TEnum>(this string value, TEnum defaultValue) where TEnum : struct
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return defaultValue;
            }

            return Enum.TryParse(value.Trim(), true, out TEnum result) && IsDefinedOrFlags(result) ? result : defaultValue;
        }

        /// <summary>
        /// Same rules as <see cref="ToEnum{TEnum}(string, TEnum)"/>: a member name (any case) or number
        /// of <typeparamref name="TEnum"/>, else <paramref name="defaultValue"/> for null, empty or unknown text.
        /// </summary>
        public static TEnum ToEnumWithDefault<TEnum>(this string value, TEnum defaultValue) where TEnum : struct
        {
            return value.ToEnum(defaultValue);
        }

        private static bool IsDefinedOrFlags<TEnum>(TEnum value) where TEnum : struct
        {
            var type = typeof(TEnum);
            return Enum.IsDefined(type, value) || type.IsDefined(typeof(FlagsAttribute), false);
        }
    }
}
