namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// Names the database a backup or restore reads from.
    /// </summary>
    public class SourceDatabaseDescriptor
    {
        public SourceDatabaseDescriptor()
        {
        }

        public SourceDatabaseDescriptor(string databaseName)
        {
            DatabaseName = databaseName;
        }

        public string DatabaseName { get; set; }
    }
}
