using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Creates a database on the server reached through the master database and gives the login
    /// access to it. IsSidexis4Database tells the program's own database (true) from the legacy
    /// one (false).
    /// </summary>
    public class SetupDatabaseRequest
    {
        public SetupDatabaseRequest(DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string loginName, bool isSidexis4Database)
        {
            MasterDatabaseDescriptor = masterDatabaseDescriptor;
            DatabaseName = databaseName;
            LoginName = loginName;
            IsSidexis4Database = isSidexis4Database;
        }

        public DatabaseDescriptor MasterDatabaseDescriptor { get; }

        public string DatabaseName { get; }

        public string LoginName { get; }

        public bool IsSidexis4Database { get; }
    }
}
