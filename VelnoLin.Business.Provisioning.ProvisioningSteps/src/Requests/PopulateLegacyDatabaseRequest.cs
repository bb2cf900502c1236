using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Runs the legacy database's upgrade script against it.
    /// </summary>
    public class PopulateLegacyDatabaseRequest : IPopulateLegacyDatabase
    {
        /// <summary>
        /// Unlike PopulateDatabaseRequest, this takes a single script file and no version list. All
        /// values are stored unchecked.
        /// </summary>
        public PopulateLegacyDatabaseRequest(DatabaseDescriptor masterDatabaseDescriptor, DatabaseDescriptor targetDatabaseDescriptor, string scriptFilePathAndName, string fullyQualifiedInstanceName, string database)
        {
            MasterDatabaseDescriptor = masterDatabaseDescriptor;
            TargetDatabaseDescriptor = targetDatabaseDescriptor;
            ScriptFilePathAndName = scriptFilePathAndName;
            FullyQualifiedInstanceName = fullyQualifiedInstanceName;
            Database = database;
        }

        public DatabaseDescriptor MasterDatabaseDescriptor { get; }

        public DatabaseDescriptor TargetDatabaseDescriptor { get; }

        /// <summary>
        /// Holds the folder and the file name together, not a folder alone.
        /// </summary>
        public string ScriptFilePathAndName { get; }

        public string FullyQualifiedInstanceName { get; }

        public string Database { get; }
    }
}
