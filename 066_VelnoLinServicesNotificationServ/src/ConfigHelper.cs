/*
 * Reads typed settings from a NameValueCollection, returning the caller's default when the
 * collection is null, the key is missing or empty, or parsing throws. The bool overload passes
 * bool.Parse to the generic method.
 */
using System;
using System.Collections.Specialized;
namespace VelnoLin.Services.NotificationService.Types
{
    public static class ConfigHelper
    {
        public static bool GetConfigurationValue(this NameValueCollection nameValueCollection, string configurationKey,
      bool defaultValue)
        {
            return GetConfigurationValue(nameValueCollection, configurationKey, bool.Parse, defaultValue);
        }

        public static T GetConfigurationValue<T>(this NameValueCollection nameValueCollection,
            string configurationKey,
            Func<string, T> parseFunc, T defaultValue)
        {
            try
            {
                if (nameValueCollection == null)
                {
                    return defaultValue;
                }

                string stringVal = nameValueCollection.Get(configurationKey);
                // An empty value counts as unset, so "" returns defaultValue without calling
                // parseFunc.
                return string.IsNullOrEmpty(stringVal) ? defaultValue : parseFunc(stringVal);
            }
            catch
            {
                // This also catches exceptions from parseFunc, so "yes" with bool.Parse returns
                // defaultValue.
                return defaultValue;
            }
        }

    }
}
