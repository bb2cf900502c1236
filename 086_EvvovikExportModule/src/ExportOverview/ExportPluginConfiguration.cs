/*
 * Holds two lists of plugin entries under a fixed type identifier. The overview drops any plugin
 * matched in the not-supported list, and keeps the rest unless their supported entry is switched
 * off.
 */
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.ExportModule.ExportOverview
{
    public class ExportPluginConfiguration : IVersionableConfiguration
    {
        /// <summary>
        /// Both lists start empty rather than null.
        /// </summary>
        public ExportPluginConfiguration()
        {
            NotSupportedPlugins = new List<ExportPluginConfigurationItem>();
            SupportedPlugins = new List<ExportPluginConfigurationItem>();
        }

        public string TypeIdentifier
        {
            get { return "ExportPluginConfiguration"; }
        }

        public List<ExportPluginConfigurationItem> NotSupportedPlugins { get; set; }
        
        public List<ExportPluginConfigurationItem> SupportedPlugins { get; set; }
    }
}
