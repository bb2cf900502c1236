namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// The kinds of SQL Server logins provisioning creates or adjusts.
    /// </summary>
    public enum SqlServerAccountType
    {
        WindowsUserAccount,
        User,
        Admin,
        SqlStandard,
        SqlAdmin
    }
}
