using System.IO;
using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Migrates the XG server configuration from the old XG installation into the new one with
    /// the ConfigMigration tool of the install location.
    /// </summary>
    public class XgServerConfigurationMigrationRequest : IXgServerConfigurationMigration
    {
        public XgServerConfigurationMigrationRequest(string installLocation, string newSidexisPath, string oldSidexisPath, string xgDatabaseUser, string xgDatabasePassword, string masterDataPath, string masterStation)
        {
            InstallLocation = installLocation;
            // Trailing backslashes are cut, so "C:\Dir\" and "C:\Dir" become the same value. A
            // null path stays null.
            NewSidexisPath = newSidexisPath?.TrimEnd('\\');
            OldSidexisPath = oldSidexisPath?.TrimEnd('\\');
            XgDatabaseUser = xgDatabaseUser;
            XgDatabasePassword = xgDatabasePassword;
            MasterDataPath = masterDataPath;
            MasterStation = masterStation;
        }

        public string InstallLocation { get; }

        /// <summary>
        /// This is recomputed from InstallLocation on every read. Path.Combine throws if
        /// InstallLocation is null.
        /// </summary>
        public string MigrationTool => Path.Combine(InstallLocation, "ConfigMigration.exe");

        public string NewSidexisPath { get; }

        public string OldSidexisPath { get; }

        public string XgDatabaseUser { get; }

        public string XgDatabasePassword { get; }

        public string MasterStation { get; }

        public string MasterDataPath { get; }
    }
}
