using System;
using System.Collections.Generic;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.Advanced.SqlServerManagement
{
    /// <summary>
    /// The data source of a SQL Server instance: "host\instance,port" (<see cref="DatabaseDescriptor.BuildDataSource"/>).
    /// </summary>
    public static class SqlServerDataSourceGenerator
    {
        public static string GenerateDataSource(string serverHostName, string instanceName, int? port)
            => DatabaseDescriptor.BuildDataSource(serverHostName, instanceName, port);
    }

    /// <summary>
    /// Splits a data source "host\instance,port" (or "tcp:host...") into its server and instance names.
    /// </summary>
    public static class SqlServerDataSourceParser
    {
        public static (string Server, string Instance) Parse(string dataSource)
        {
            if (string.IsNullOrWhiteSpace(dataSource)) throw new ArgumentException("The data source is empty.", nameof(dataSource));

            var source = dataSource.Trim();
            if (source.StartsWith("tcp:", StringComparison.OrdinalIgnoreCase)) source = source.Substring(4);
            var comma = source.IndexOf(',');
            if (comma >= 0) source = source.Substring(0, comma);
            var slash = source.IndexOf('\\');
            return slash < 0 ? (source.Trim(), string.Empty) : (source.Substring(0, slash).Trim(), source.Substring(slash + 1).Trim());
        }
    }

    /// <summary>
    /// The logins to set up again on a SQL Server instance, connecting with the descriptor of its master database.
    /// </summary>
    public class SqlServerLoginAdjustmentRequest
    {
        public SqlServerLoginAdjustmentRequest(DatabaseDescriptor masterDatabaseDescriptor, ICollection<SqlServerAccount> sqlServerAccounts)
        {
            MasterDatabaseDescriptor = masterDatabaseDescriptor ?? throw new ArgumentNullException(nameof(masterDatabaseDescriptor));
            SqlServerAccounts = sqlServerAccounts ?? new List<SqlServerAccount>();
        }

        public DatabaseDescriptor MasterDatabaseDescriptor { get; }

        public ICollection<SqlServerAccount> SqlServerAccounts { get; }
    }
}
