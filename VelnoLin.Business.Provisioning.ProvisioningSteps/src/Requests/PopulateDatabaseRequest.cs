using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Creates or upgrades the database's schema to the target version with the scripts in the
    /// script folder; the supported versions are those an upgrade may start from.
    /// </summary>
    public class PopulateDatabaseRequest : IPopulateDatabase
    {
        public PopulateDatabaseRequest(
            DatabaseDescriptor masterDatabaseDescriptor,
            DatabaseDescriptor targetDatabaseDescriptor,
            VersionDescriptor targetVersion,
            IEnumerable<VersionDescriptor> supportedVersions,
            string scriptFilePath,
            string fullyQualifiedInstanceName,
            string database)
        {
            MasterDatabaseDescriptor = masterDatabaseDescriptor;
            TargetDatabaseDescriptor = targetDatabaseDescriptor;
            TargetVersion = targetVersion;
            // ToList copies the versions into a new list, so later changes to the caller's
            // sequence do not show here. A null sequence becomes an empty list, so
            // SupportedVersions is never null.
            SupportedVersions = supportedVersions?.ToList() ?? new List<VersionDescriptor>();
            ScriptFilePath = scriptFilePath;
            FullyQualifiedInstanceName = fullyQualifiedInstanceName;
            Database = database;
        }

        public string Database { get; }

        public string FullyQualifiedInstanceName { get; }

        public DatabaseDescriptor MasterDatabaseDescriptor { get; }

        public string ScriptFilePath { get; }

        /// <summary>
        /// The list is mutable: callers can still add or remove versions after construction, even
        /// though the property has only a getter.
        /// </summary>
        public List<VersionDescriptor> SupportedVersions { get; }

        public DatabaseDescriptor TargetDatabaseDescriptor { get; }

        public VersionDescriptor TargetVersion { get; }
    }
}
