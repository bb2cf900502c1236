namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// Fixed SQL Server database roles (db_datareader, db_datawriter, ...).
    /// </summary>
    public enum SqlServerDatabaseRoleNames
    {
        DataReader,
        DataWriter,
        DdlAdmin,
        Owner
    }
}
