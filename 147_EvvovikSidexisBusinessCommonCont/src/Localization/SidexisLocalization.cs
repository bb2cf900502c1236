using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace Evvovik.Sidexis.Business.Common.Contracts
{
    /// <summary>
    /// The user's UI language: the cultures the application ships, and the culture the user chose
    /// (stored per user, by LCID, in the current user's registry).
    /// </summary>
    public static class SidexisLocalization
    {
        private const string USER_CULTURE_KEY = @"Software\Evvovik\Sidexis\Localization";

        private const string USER_CULTURE_VALUE = "UserCulture";

        /// <summary>
        /// The language of the neutral resources built into the assemblies.
        /// </summary>
        private static readonly CultureInfo NeutralCulture = CultureInfo.GetCultureInfo("en-US");

        private static readonly Lazy<IReadOnlyList<CultureInfo>> _availableCultures =
            new Lazy<IReadOnlyList<CultureInfo>>(FindAvailableCultures);

        static SidexisLocalization()
        {
            InitialUICulture = CultureInfo.CurrentUICulture;
        }

        /// <summary>
        /// Gets the UI culture the process started with (the system's), before a user culture was applied.
        /// </summary>
        public static CultureInfo InitialUICulture { get; }

        /// <summary>
        /// Gets the cultures the UI can be shown in: the neutral language and every culture that has a
        /// satellite resource folder beside the application.
        /// </summary>
        public static IReadOnlyList<CultureInfo> AvailableCultures => _availableCultures.Value;

        /// <summary>
        /// Gets the available culture matching <paramref name="preferredCulture"/>: the same culture,
        /// else one of the same language; null when the language is not available.
        /// </summary>
        public static CultureInfo GetSupportedCulture(CultureInfo preferredCulture)
        {
            if (preferredCulture == null)
            {
                return null;
            }

            return AvailableCultures.FirstOrDefault(c => c.Name.Equals(preferredCulture.Name, StringComparison.OrdinalIgnoreCase))
                ?? AvailableCultures.FirstOrDefault(c => c.TwoLetterISOLanguageName == preferredCulture.TwoLetterISOLanguageName);
        }

        /// <summary>
        /// Stores the user's culture by its LCID. Throws <see cref="System.Security.SecurityException"/>
        /// when the user may not write the setting.
        /// </summary>
        public static void SaveUserCulture(int lcid)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(USER_CULTURE_KEY))
            {
                key?.SetValue(USER_CULTURE_VALUE, lcid, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Gets the culture to show the UI in: the stored user culture if it is available, else the
        /// supported culture of the system's, else the neutral language.
        /// </summary>
        public static CultureInfo GetUserCulture()
        {
            var stored = ReadUserCultureLcid();
            if (stored.HasValue)
            {
                try
                {
                    var supported = GetSupportedCulture(CultureInfo.GetCultureInfo(stored.Value));
                    if (supported != null)
                    {
                        return supported;
                    }
                }
                catch (CultureNotFoundException)
                {
                    // an unknown stored LCID falls back to the system culture
                }
            }

            return GetSupportedCulture(InitialUICulture) ?? NeutralCulture;
        }

        /// <summary>
        /// Gets the LCID of the specific culture for <paramref name="cultureName"/>, as the legacy
        /// application expects it.
        /// </summary>
        public static int CreateSpecificCultureForXG(string cultureName)
        {
            return CultureInfo.CreateSpecificCulture(cultureName).LCID;
        }

        /// <summary>
        /// Gets the LCID of <see cref="GetUserCulture"/>, as the legacy application expects it.
        /// </summary>
        public static int GetUserCultureLCIDForXG()
        {
            return GetUserCulture().LCID;
        }

        private static int? ReadUserCultureLcid()
        {
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(USER_CULTURE_KEY))
                {
                    var value = key?.GetValue(USER_CULTURE_VALUE);
                    return value is int lcid ? lcid : (int?)null;
                }
            }
            catch (System.Security.SecurityException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }

        private static IReadOnlyList<CultureInfo> FindAvailableCultures()
        {
            var cultures = new List<CultureInfo> { NeutralCulture };
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            if (!Directory.Exists(baseDirectory))
            {
                return cultures;
            }

            foreach (var directory in Directory.GetDirectories(baseDirectory))
            {
                if (!Directory.EnumerateFiles(directory, "*.resources.dll").Any())
                {
                    continue;
                }

                try
                {
                    var culture = CultureInfo.GetCultureInfo(Path.GetFileName(directory));
                    if (!culture.IsNeutralCulture && !cultures.Contains(culture))
                    {
                        cultures.Add(culture);
                    }
                }
                catch (CultureNotFoundException)
                {
                    // a folder that is no culture name
                }
            }

            return cultures;
        }
    }
}
