using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Migrates the XG client configuration from the old XG installation into the new one.
    /// </summary>
    public class XgClientConfigurationMigrationRequest
    {
        /// <summary>
        /// Paths are kept exactly as given. Unlike the server migration request, trailing
        /// backslashes are not trimmed here, so the same input can give different values in the two
        /// requests.
        /// </summary>
        public XgClientConfigurationMigrationRequest(string installLocation, string newSidexisPath, string oldSidexisPath, string pdataPath, DatabaseDescriptor legacyDatabaseDescriptor)
        {
            InstallLocation = installLocation;
            NewSidexisPath = newSidexisPath;
            OldSidexisPath = oldSidexisPath;
            PdataPath = pdataPath;
            LegacyDatabaseDescriptor = legacyDatabaseDescriptor;
        }

        public string InstallLocation { get; }

        public string NewSidexisPath { get; }

        public string OldSidexisPath { get; }

        public string PdataPath { get; }

        public DatabaseDescriptor LegacyDatabaseDescriptor { get; }
    }
}
