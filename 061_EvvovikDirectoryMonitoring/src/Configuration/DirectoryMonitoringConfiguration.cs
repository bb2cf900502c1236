using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.DirectoryMonitoring.Configuration
{
    /// <summary>
    /// The station's directory monitors. Monitors stays null until monitors were stored in this
    /// format (the migration from the old format runs only then).
    /// </summary>
    public class DirectoryMonitoringConfiguration : IVersionableSidexisConfiguration
    {
        public List<DirectoryMonitorConfiguration> Monitors { get; set; }

        public string TypeIdentifier => "DirectoryMonitoringConfiguration";

        public bool IsRelevantForNotification => false;
    }
}
