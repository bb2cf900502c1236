using VelnoLin.Infrastructure.Core;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    /// <summary>
    /// Where a SQL Server instance runs: host, instance name and TCP port.
    /// </summary>
    public class SqlServerInstanceInfo
    {
        public SqlServerInstanceInfo(string sqlServerHostName, string sqlServerInstanceName, int? sqlServerInstancePort)
        {
            SqlServerHostName = sqlServerHostName;
            SqlServerInstanceName = sqlServerInstanceName;
            SqlServerInstancePort = sqlServerInstancePort;
        }

        public string SqlServerHostName { get; }

        public string SqlServerInstanceName { get; }

        public int? SqlServerInstancePort { get; }

        /// <summary>
        /// Whether the host is this machine (by name, without a DNS lookup).
        /// </summary>
        public bool IsOnLocalHost => NetworkHostHandler.IsOnLocalHostFast(SqlServerHostName);

        public override string ToString()
        {
            return $@"{SqlServerHostName}\{SqlServerInstanceName},{SqlServerInstancePort}";
        }
    }
}
