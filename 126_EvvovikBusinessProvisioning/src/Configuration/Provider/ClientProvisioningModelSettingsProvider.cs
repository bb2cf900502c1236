/*
 * Builds client provisioning settings from a single version info provider created with this
 * object. GetSettings returns a new settings object on each call. ToLogMessage writes a header
 * line, a version info line and the provider's own log text, then trims trailing whitespace, so
 * the final line break is dropped.
 */
using System;
using System.Text;
using VelnoLin.Business.Provisioning.Configuration.Provider;
using Evvovik.Business.Provisioning.Configuration.Settings;

namespace Evvovik.Business.Provisioning.Configuration.Provider
{
    public class ClientProvisioningModelSettingsProvider : ISettingsProvider<ClientProvisioningModelSettings>
    {
        private readonly VersionInfoSettingsProvider _versionInfoSettingsProvider = new VersionInfoSettingsProvider();

        public ClientProvisioningModelSettings GetSettings()
        {
            return new ClientProvisioningModelSettings
            {
                VersionInfoSettings = _versionInfoSettingsProvider.GetSettings()
            };
        }

        public string ToLogMessage()
        {
            var sb = new StringBuilder();

            sb.AppendLine("Settings:");

            sb.AppendLine("Version info:");
            sb.AppendLine(_versionInfoSettingsProvider.ToLogMessage());

            return sb.ToString().TrimEnd(Array.Empty<char>());
        }
    }
}
