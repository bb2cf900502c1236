namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    /// <summary>
    /// The system administrator credentials of a SQL Server instance: the ones entered now and the ones stored by an
    /// earlier installation.
    /// </summary>
    public class SqlServerInstanceCredentialsInfo
    {
        public string EnteredSeedUserName { get; set; }

        public string EnteredSeedPassword { get; set; }

        public string HistoricalSeedUserName { get; set; }

        public string HistoricalSeedPassword { get; set; }
    }
}
