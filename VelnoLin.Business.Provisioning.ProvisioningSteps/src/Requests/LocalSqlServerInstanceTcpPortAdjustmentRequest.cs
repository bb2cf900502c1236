using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Sets the TCP port of a local SQL Server instance and restarts the instance.
    /// </summary>
    public class LocalSqlServerInstanceTcpPortAdjustmentRequest : ILocalSqlServerInstanceTcpPortAdjustment
    {
        public string SqlServerName { get; set; }

        public string SqlServerInstanceName { get; set; }

        public int SqlServerTcpPort { get; set; }

        public int RestartSqlServerInstanceTimeoutInSeconds { get; set; }
    }
}
