/*
 * Immutable step input for preview generation: a flag that says whether to generate previews, plus
 * the settings to use, both fixed at construction. The settings are kept even when the flag is
 * false, and neither value is checked.
 */
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Data.Migration.Operations;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.S4Migration
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepGeneratePreviewsDescription))]
    public class GeneratePreviewsCommand : ICommand
    {
        private readonly bool _shouldGeneratePreviews;
        private readonly GeneratePreviewsModelSettings _previewSettings;

        public GeneratePreviewsCommand(bool shouldGeneratePreviews, GeneratePreviewsModelSettings previewSettings)
        {
            _shouldGeneratePreviews = shouldGeneratePreviews;
            _previewSettings = previewSettings;
        }

        public bool ShoudGeneratePreviews => _shouldGeneratePreviews;

        public GeneratePreviewsModelSettings PreviewSettings => _previewSettings;
    }
}
