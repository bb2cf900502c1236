/*
 * Configuration record whose folder list the migration turns into directory monitors. It carries a
 * fixed type identifier and marks itself as not relevant for notification.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using System.Collections.Generic;

namespace Evvovik.DirectoryMonitoring.Configuration.Migration
{
    public class FileWatcherConfiguration : IVersionableConfiguration
    {
        public List<FolderConfiguration> FolderCollection { get; set; }

        public string TypeIdentifier => "FileWatcherConfiguration";

        public bool IsRelevantForNotification => false;
    }
}
