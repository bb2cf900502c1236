namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// A SQL Server login to create or adjust.
    /// </summary>
    public class SqlServerAccount
    {
        public SqlServerAccountType SqlServerAccountType { get; set; }

        public string LoginName { get; set; }

        public string Password { get; set; }
    }
}
