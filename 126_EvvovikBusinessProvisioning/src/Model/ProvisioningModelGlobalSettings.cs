namespace Evvovik.Business.Provisioning.Model
{
    /// <summary>
    /// Names of the firewall rules and of the database backup share. Being const, these values are
    /// copied into every assembly that references them, so a change reaches those assemblies only
    /// after they are rebuilt.
    /// </summary>
    public static class ProvisioningModelGlobalSettings
    {
        /// <summary>
        /// SIDEXIS 4 Service Port Rule Name as presented in the firewall configurations.
        /// </summary>
        public const string Sidexis4ServicePortRuleName = "SIDEXIS 4 Service";

        /// <summary>
        /// SIDEXIS 4 SQL Server instance Port Rule Name as presented in the firewall configurations.
        /// </summary>
        public const string Sidexis4SqlServerInstancePortRuleName = "SIDEXIS 4 SQL Server Instance";

        /// <summary>
        /// SIDEXIS 4 RabbitMQ Port Rule Name as presented in the firewall configurations.
        /// </summary>
        public const string Sidexis4RabbitMqServerInstancePortRuleName = "RabbitMQ for SIDEXIS 4";

        /// <summary>
        /// SIDEXIS 4 SQL Database Backup Share Name as presented in the SIDEXIS 4, SQL Database, Backup, Share Configurations.
        /// </summary>
        public const string Sidexis4SqlDatabaseBackupShareName = "SidexisSqlBackup";

        /// <summary>
        /// SIDEXIS 4 SQL Database Backup Share Description as presented in the SIDEXIS 4, SQL Database, Backup, Share Configurations.
        /// </summary>
        public const string Sidexis4SqlDatabaseBackupShareDescription = "Sidexis SQL Database Backup Share";
    }
}
