using System;
using System.Configuration;
using VelnoLin.Business.Provisioning.Configuration.Settings;

namespace VelnoLin.Business.Provisioning.Configuration.Provider
{
    /// <summary>
    /// Reads the target version from the application's "targetVersion" section
    /// (<see cref="TargetVersionConfigurationSection"/>).
    /// </summary>
    public class TargetVersionSettingsProvider : ISettingsProvider<TargetVersionSettings>
    {
        /// <summary>
        /// A new settings object on each call. Throws <see cref="ConfigurationErrorsException"/>
        /// when the section is missing, a value is empty or an id is the empty guid.
        /// </summary>
        public TargetVersionSettings GetSettings()
        {
            var section = TargetVersionConfigurationSection.GetInstance();
            if (section == null)
            {
                throw new ConfigurationErrorsException($"The configuration section '{TargetVersionConfigurationSection.SectionName}' is missing.");
            }

            return new TargetVersionSettings
            {
                Package = RequireText(section.Package, "package"),
                PackageId = RequireId(section.PackageId, "packageId"),
                Version = RequireText(section.Version, "version"),
                VersionId = RequireId(section.VersionId, "versionId")
            };
        }

        /// <summary>
        /// Describes the configured target version; never throws, so it can be logged before the
        /// settings are used.
        /// </summary>
        public string ToLogMessage()
        {
            try
            {
                var section = TargetVersionConfigurationSection.GetInstance();
                if (section == null)
                {
                    return $"Target version: the configuration section '{TargetVersionConfigurationSection.SectionName}' is missing.";
                }

                return $"Target version: package '{section.Package}' ({section.PackageId}), version '{section.Version}' ({section.VersionId}).";
            }
            catch (ConfigurationErrorsException exception)
            {
                return $"Target version: the configuration section '{TargetVersionConfigurationSection.SectionName}' is invalid: {exception.Message}";
            }
        }

        private static string RequireText(string value, string attribute)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ConfigurationErrorsException($"Configuration value must not be empty. Key: '{TargetVersionConfigurationSection.SectionName}/@{attribute}'.");
            }

            return value.Trim();
        }

        private static Guid RequireId(Guid value, string attribute)
        {
            if (value == Guid.Empty)
            {
                throw new ConfigurationErrorsException($"Configuration value must not be empty. Key: '{TargetVersionConfigurationSection.SectionName}/@{attribute}'.");
            }

            return value;
        }
    }
}
