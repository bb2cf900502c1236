using System.Linq;
using System.Text;
using VelnoLin.Business.Provisioning.Configuration.Settings;

namespace VelnoLin.Business.Provisioning.Configuration.Provider
{
    /// <summary>
    /// Reads the target version (section "targetVersion") and the supported earlier versions (section
    /// "supportedVersions", optional) from the application configuration.
    /// </summary>
    public class VersionInfoSettingsProvider : ISettingsProvider<VersionInfoSettings>
    {
        /// <summary>
        /// Created once per instance, so GetSettings and ToLogMessage both report through the same
        /// target version provider.
        /// </summary>
        private readonly TargetVersionSettingsProvider _targetVersionSettingsProvider = new TargetVersionSettingsProvider();

        public VersionInfoSettings GetSettings()
        {
            var settings = new VersionInfoSettings
            {
                TargetVersion = _targetVersionSettingsProvider.GetSettings()
            };

            // When the section is absent, Tenant and SupportedVersions are left unassigned; only
            // TargetVersion is always set.
            var section = SupportedVersionsConfigurationSection.GetInstance();
            if (section != null)
            {
                settings.Tenant = section.Tenant;
                // Gives one entry per configured element, in configuration order; a section
                // without entries yields an empty list, not null.
                settings.SupportedVersions = section.Versions.Cast<SupportedVersionElement>()
                    .Select(element => new TargetVersionSettings
                    {
                        Package = element.Package,
                        PackageId = element.PackageId,
                        Version = element.Version,
                        VersionId = element.VersionId
                    })
                    .ToList();
            }

            return settings;
        }

        public string ToLogMessage()
        {
            var sb = new StringBuilder();
            sb.AppendLine(_targetVersionSettingsProvider.ToLogMessage());

            // A missing section is reported in the message rather than raised as an error, which
            // matches GetSettings skipping the supported versions.
            var section = SupportedVersionsConfigurationSection.GetInstance();
            if (section == null)
            {
                sb.Append($"Supported versions: the configuration section '{SupportedVersionsConfigurationSection.SectionName}' is missing.");
            }
            else
            {
                sb.Append("Supported versions: ");
                // Each version is shown as 'version' (versionId), joined by ", ". A section
                // without entries leaves nothing after "Supported versions: ".
                sb.Append(string.Join(", ", section.Versions.Cast<SupportedVersionElement>().Select(element => $"'{element.Version}' ({element.VersionId})")));
            }

            return sb.ToString();
        }
    }
}
