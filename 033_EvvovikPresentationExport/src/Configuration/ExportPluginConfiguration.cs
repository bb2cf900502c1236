/*
 * Holds the plugin activation settings for the versionable configuration contract: two lists of
 * identifier and activation-state pairs, one for supported and one for not-supported plugins. The
 * constructor gives both lists empty instances, so a fresh object never hands out null lists.
 */
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Presentation.Export.Configuration
{
    public class ExportPluginConfiguration : IVersionableSidexisConfiguration
    {
        public ExportPluginConfiguration()
        {
            NotSupportedPlugins = new List<ExportPluginConfigurationItem>();
            SupportedPlugins = new List<ExportPluginConfigurationItem>();
        }

        public string TypeIdentifier { get { return "ExportPluginConfiguration"; } }
        public bool IsRelevantForNotification { get { return false; } }

        public List<ExportPluginConfigurationItem> NotSupportedPlugins { get; set; }
        public List<ExportPluginConfigurationItem> SupportedPlugins { get; set; }
    }

    public class ExportPluginConfigurationItem
    {
        public string Identifier { get; set; }
        public bool ActivationState { get; set; }
    }
}
