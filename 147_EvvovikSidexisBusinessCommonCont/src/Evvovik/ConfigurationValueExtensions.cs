using System;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Evvovik
{
    /// <summary>
    /// Typed reading of the key/value settings of an application configuration section.
    /// </summary>
    public static class ConfigurationValueExtensions
    {
        /// <summary>
        /// The value of <paramref name="configurationKey"/> converted to <typeparamref name="T"/> (invariant
        /// culture); <paramref name="defaultValue"/> if the key is missing, empty or its text does not convert.
        /// </summary>
        public static T GetConfigurationValue<T>(this NameValueCollection nameValueCollection, string configurationKey, T defaultValue)
        {
            var text = nameValueCollection?[configurationKey];
            if (string.IsNullOrWhiteSpace(text))
            {
                return defaultValue;
            }

            try
            {
                var converter = TypeDescriptor.GetConverter(typeof(T));
                return (T)converter.ConvertFromInvariantString(text.Trim());
            }
            catch (Exception exception) when (exception is FormatException || exception is NotSupportedException || exception is ArgumentException || exception.InnerException is FormatException)
            {
                return defaultValue;
            }
        }
    }
}
