/*
 * Assembles the preview generation model settings from the external tool settings and produces a
 * log text listing them. Both calls share one ExternalToolSettingsProvider, so they see the same
 * configuration values, read when that provider was created.
 */
using Evvovik.Business.Provisioning.Keys;
using Evvovik.Data.Migration.Operations;
using System.Text;


namespace Evvovik.Business.Provisioning.Configuration.Provider
{
	internal class GeneratePreviewsModelSettingsProvider
	{
		private ExternalToolSettingsProvider _externalToolSettingsProvider = new ExternalToolSettingsProvider();

		public GeneratePreviewsModelSettings GetSettings()
		{
			return new GeneratePreviewsModelSettings
			{
				Key = ModelKey.GeneratePreviews,
				ExternalToolSettings = _externalToolSettingsProvider.GetSettings()
			};
		}

		public string ToLogMessage()
		{
			var sb = new StringBuilder();
			sb.AppendLine("Settings:");

			sb.AppendLine("External tools settings:");
			sb.AppendLine(_externalToolSettingsProvider.ToLogMessage());

			return sb.ToString().TrimEnd();
		}
	}
}
