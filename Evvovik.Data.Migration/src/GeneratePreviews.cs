using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using VelnoLin.Business.Provisioning.Configuration.Settings;

namespace Evvovik.Data.Migration.Operations
{
    /// <summary>
    /// The settings of the migration's preview generation: the external tools it may start (the preview image
    /// generator among them).
    /// </summary>
    public class GeneratePreviewsModelSettings : ISettings
    {
        public const string PreviewImageGeneratorKey = "PreviewImageGenerator";

        public string Key { get; set; }

        public IEnumerable<ExternalToolSettings> ExternalToolSettings { get; set; } = Enumerable.Empty<ExternalToolSettings>();
    }

    /// <summary>
    /// Starts the preview image generator of the settings (part 113's program), which makes the previews of the
    /// migrated media in the background; the provisioning does not wait for it.
    /// </summary>
    public static class S4MigrationGeneratePreviews
    {
        public static Process Execute(GeneratePreviewsModelSettings settings, CancellationToken cancellationToken)
        {
            if (settings == null) throw new ArgumentNullException(nameof(settings));

            var tool = settings.ExternalToolSettings?.FirstOrDefault(t => string.Equals(t.Key, GeneratePreviewsModelSettings.PreviewImageGeneratorKey, StringComparison.Ordinal))
                       ?? throw new InvalidOperationException("The settings name no preview image generator.");
            if (string.IsNullOrWhiteSpace(tool.Path)) throw new InvalidOperationException($"The path of '{tool.Name}' is empty.");

            cancellationToken.ThrowIfCancellationRequested();
            return Process.Start(new ProcessStartInfo(tool.Path) { UseShellExecute = false, CreateNoWindow = true })
                   ?? throw new InvalidOperationException($"'{tool.Name}' ({tool.Path}) did not start.");
        }
    }
}
