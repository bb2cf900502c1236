/*
 * Copies folder entries from FileWatcherConfiguration into the station-specific
 * DirectoryMonitoringConfiguration, only when the target has no monitor list yet. Migrate loads
 * the target first. If that target has no monitors, each folder entry becomes a monitor with a new
 * Guid, and the target is stored back.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using System.Linq;

namespace Evvovik.DirectoryMonitoring.Configuration.Migration
{
    internal class FileWatcherConfigurationMigration
    {
        private readonly IOwsCategorizedConfiguration _owsConfiguration;

        public FileWatcherConfigurationMigration(IOwsCategorizedConfiguration owsConfiguration)
        {
            _owsConfiguration = owsConfiguration;
        }

        public void Migrate()
        {
            var directoryMonitoringConfiguration = _owsConfiguration.LoadStationSpecificConfigurationFor<DirectoryMonitoringConfiguration>();

            // A non-null Monitors list, even an empty one, counts as already migrated, so existing
            // monitors are never overwritten.
            if (directoryMonitoringConfiguration.Monitors != null)
                return;

            var config = _owsConfiguration.LoadStationSpecificConfigurationFor<FileWatcherConfiguration>();

            if (config == null || config.FolderCollection == null)
                return;

            // A fresh Guid is generated here, and FolderConfiguration.Guid and ExtensionsString
            // are not carried over.
            directoryMonitoringConfiguration.Monitors = config.FolderCollection.Select(f =>
                new DirectoryMonitorConfiguration
                {
                    Guid = System.Guid.NewGuid(),
                    Name = f.Name,
                    Directory = f.Value,
                    Icon = f.Icon,
                    IncludeSubfolders = f.IncludeSubfolders,
                    DeleteSourceFiles = f.DeleteSourceFiles,
                    InteractiveAssociation = f.InteractiveAssociation,
                    FileExtensions = f.FileExtensions,
                }).ToList();

            // Runs only after Monitors is filled, so a later Migrate call returns at the null
            // check above.
            _owsConfiguration.StoreStationSpecificConfigurationFor(directoryMonitoringConfiguration);
        }
    }
}
