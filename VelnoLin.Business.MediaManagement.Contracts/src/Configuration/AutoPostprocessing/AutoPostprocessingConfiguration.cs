using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace VelnoLin.Business.MediaManagement.Contracts.Configuration.AutoPostprocessing
{
    /// <summary>
    /// The station specific automatic postprocessing settings, one item per media kind.
    /// </summary>
    public class AutoPostprocessingConfiguration : IVersionableConfiguration
    {
        public string TypeIdentifier => "AutoPostprocessingConfiguration";

        public List<AutoPostprocessingConfigurationItem> Items { get; set; } = new List<AutoPostprocessingConfigurationItem>();
    }
}
