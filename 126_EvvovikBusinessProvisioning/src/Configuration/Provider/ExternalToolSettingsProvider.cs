/*
 * Supplies settings for two external tools, the preview image generator and the client
 * provisioning wizard, whose relative paths come from the migration configuration section. Both
 * values are read once, when the instance is created. GetSettings resolves them against the
 * application base directory and throws a configuration error if either value is blank.
 * ToLogMessage prints the raw configured values without that check.
 */
using VelnoLin.Business.Provisioning.Configuration.Settings;
using Evvovik.Business.Provisioning.Keys;
using Evvovik.Business.Provisioning.S4Migration.Keys;
using Evvovik.Business.S4Migration.Configuration.Provider;
using System.Configuration;
using System.IO;
using System.Collections.Generic;


namespace Evvovik.Business.Provisioning.Configuration.Provider
{
	internal class ExternalToolSettingsProvider : IKeyedSettingsProvider<ExternalToolSettings>
	{
		public IEnumerable<ExternalToolSettings> GetSettings()
		{
			// The list is built eagerly, so a blank value for either tool makes the whole call
			// throw, not just that entry.
			return new List<ExternalToolSettings>
			{
				new ExternalToolSettings
				{
					Key = ExternalToolKey.PreviewImageGenerator,
					Name = "Preview Image Generator",
					Path = GetPreviewImageGeneratorTool()
				},
				new ExternalToolSettings
				{
					Key = ExternalToolKey.ClientProvisioning,
					Name = "Client Provisioning Wizard",
					Path = GetClientprovisioningWizard()
				},
			};
		}

		public string ToLogMessage()
		{
			return $"Client Provisioning Wizard: '{_clientProvisioningWizard}'. Preview image generator tool: '{_previewImageGenerator}'.";
		}

		private string GetPreviewImageGeneratorTool()
		{
			if (string.IsNullOrWhiteSpace(_previewImageGenerator))
			{
				throw new ConfigurationErrorsException($"Configuration value must not be empty. Key: '{ConfigurationSettingKey.PreviewImageGeneratorTool}'.");
			}

			// For example base C:\App\ with "Tools\gen.exe" gives C:\App\Tools\gen.exe;
			// Path.Combine returns a rooted configured path unchanged.
			return Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, _previewImageGenerator);
		}

		private string GetClientprovisioningWizard()
		{
			if (string.IsNullOrWhiteSpace(_clientProvisioningWizard))
			{
				throw new ConfigurationErrorsException($"Configuration value must not be empty. Key: '{ConfigurationSettingKey.ClientProvisioningWizard}'.");
			}

			return Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, _clientProvisioningWizard);
		}

		private readonly string _clientProvisioningWizard = MigrationConfigurationSection.GetStringValue(ConfigurationSettingKey.ClientProvisioningWizard);

		private readonly string _previewImageGenerator = MigrationConfigurationSection.GetStringValue(ConfigurationSettingKey.PreviewImageGeneratorTool);
	}
}
