namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// The database systems a <see cref="DatabaseDescriptor"/> can point to.
    /// </summary>
    public enum DatabaseSystemName
    {
        Unknown,
        SqlServer,
        PostgreSql
    }
}
