using System;
using System.Collections.Generic;
using System.Security;
using Microsoft.Win32;

namespace VelnoLin.Infrastructure.Core.WindowsRegistry
{
    /// <summary>
    /// Reads keys and values of the registry without throwing: a denied access and a missing key or
    /// value are reported through the out parameters.
    /// </summary>
    public static class RegistryHandler
    {
        /// <summary>
        /// The names of the child keys of <paramref name="keyPath"/>; none when the key does not exist.
        /// </summary>
        public static IReadOnlyList<string> QueryChildKeyNames(RegistryHive hive, RegistryView view, string keyPath, out bool accessDenied, out string errorMessage)
        {
            accessDenied = false;
            errorMessage = string.Empty;
            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
                using (var key = baseKey.OpenSubKey(keyPath))
                {
                    return key?.GetSubKeyNames() ?? new string[0];
                }
            }
            catch (Exception ex) when (ex is SecurityException || ex is UnauthorizedAccessException)
            {
                accessDenied = true;
                errorMessage = $"Access to the registry key '{hive}\\{keyPath}' was denied: {ex.Message}";
                return new string[0];
            }
        }

        /// <summary>
        /// Reads the string value named by the last segment of <paramref name="valuePath"/> from the key the
        /// segments before it name.
        /// </summary>
        public static string ReadStringValue(RegistryHive hive, RegistryView view, string valuePath, out bool accessDenied, out bool valueNotAvailable, out string errorMessage)
        {
            accessDenied = false;
            valueNotAvailable = false;
            errorMessage = string.Empty;

            var separator = valuePath.LastIndexOf('\\');
            var keyPath = separator < 0 ? string.Empty : valuePath.Substring(0, separator);
            var valueName = valuePath.Substring(separator + 1);
            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
                using (var key = baseKey.OpenSubKey(keyPath))
                {
                    var value = key?.GetValue(valueName) as string;
                    if (value == null)
                    {
                        valueNotAvailable = true;
                        errorMessage = $"The registry value '{hive}\\{valuePath}' does not exist.";
                    }

                    return value;
                }
            }
            catch (Exception ex) when (ex is SecurityException || ex is UnauthorizedAccessException)
            {
                accessDenied = true;
                errorMessage = $"Access to the registry value '{hive}\\{valuePath}' was denied: {ex.Message}";
                return null;
            }
        }
    }
}
