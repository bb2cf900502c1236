namespace Evvovik.Business.Provisioning.Keys
{
    /// <summary>
    /// Keys under which the action steps of the provisioning jobs are registered. Each key is its own property name via nameof.
    /// </summary>
    public static class ProvisioningStepKey
    {
        /// <summary>
        /// Each getter returns its own property name through nameof, so renaming a property also
        /// changes its key string. Anything that registered or looked up a step under the old text
        /// would then no longer match it.
        /// </summary>
        public static string ComRegistration
        {
            // nameof is resolved at compile time, so every key is a constant string that always
            // equals its property name and needs no reflection.
            get { return nameof(ComRegistration); }
        }

        /// <summary>
        /// Property names within one class are distinct, so every key here is distinct too. A new
        /// step needs a new property; a second property returning an existing name is not possible
        /// with this pattern.
        /// </summary>
        public static string ComUnregistration
        {
            get { return nameof(ComUnregistration); }
        }

        public static string ConfigurationFile
        {
            get { return nameof(ConfigurationFile); }
        }

        public static string CreateDatabase
        {
            get { return nameof(CreateDatabase); }
        }

        /// <summary>
        /// The legacy variants (database, configuration file, station, folder) have keys of their
        /// own, so each is registered apart from its non-legacy counterpart.
        /// </summary>
        public static string CreateLegacyDatabase
        {
            get { return nameof(CreateLegacyDatabase); }
        }

        /// <summary>
        /// Client and server job data have separate delete and persist keys, giving four
        /// independent registrations.
        /// </summary>
        public static string DeleteClientJobData
        {
            get { return nameof(DeleteClientJobData); }
        }

        public static string DeleteOdbcDatasource
        {
            get { return nameof(DeleteOdbcDatasource); }
        }

        public static string DeleteServerJobData
        {
            get { return nameof(DeleteServerJobData); }
        }

        public static string DeleteWindowsService
        {
            get { return nameof(DeleteWindowsService); }
        }

        public static string DeleteWindowsUser
        {
            get { return nameof(DeleteWindowsUser); }
        }

        public static string DeployViewerSetup
        {
            get { return nameof(DeployViewerSetup); }
        }

        public static string FirewallRules
        {
            get { return nameof(FirewallRules); }
        }

        public static string HibernateAdminConfiguration
        {
            get { return nameof(HibernateAdminConfiguration); }
        }

        public static string HibernateConfiguration
        {
            get { return nameof(HibernateConfiguration); }
        }

        public static string ImportDemoData
        {
            get { return nameof(ImportDemoData); }
        }

        public static string InstallCertificate
        {
            get { return nameof(InstallCertificate); }
        }

        /// <summary>
        /// The X32 and X64 permission steps use separate keys, so either one can be registered
        /// without the other.
        /// </summary>
        public static string InstallLocationX32Permissions
        {
            get { return nameof(InstallLocationX32Permissions); }
        }

        public static string InstallLocationX64Permissions
        {
            get { return nameof(InstallLocationX64Permissions); }
        }

        public static string LegacyConfigurationFile
        {
            get { return nameof(LegacyConfigurationFile); }
        }

        public static string LocalSqlServerInstanceTcpPortAdjustment
        {
            get { return nameof(LocalSqlServerInstanceTcpPortAdjustment); }
        }

        public static string MediaShare
        {
            get { return nameof(MediaShare); }
        }

        public static string OdbcDatasource
        {
            get { return nameof(OdbcDatasource); }
        }

        public static string PersistClientJobData
        {
            get { return nameof(PersistClientJobData); }
        }

        public static string PersistMigrationStatus
        {
            get { return nameof(PersistMigrationStatus); }
        }

        public static string PersistServerJobData
        {
            get { return nameof(PersistServerJobData); }
        }

        public static string PopulateDatabase
        {
            get { return nameof(PopulateDatabase); }
        }

        public static string PopulateLegacyDatabase
        {
            get { return nameof(PopulateLegacyDatabase); }
        }

        public static string PopulateMediaShare
        {
            get { return nameof(PopulateMediaShare); }
        }

        public static string RabbitMQClientConfiguration
        {
            get { return nameof(RabbitMQClientConfiguration); }
        }

        public static string RabbitMQServerConfiguration
        {
            get { return nameof(RabbitMQServerConfiguration); }
        }

        public static string RegisterLegacyStation
        {
            get { return nameof(RegisterLegacyStation); }
        }

        public static string RestartSidexisWindowsService
        {
            get { return nameof(RestartSidexisWindowsService); }
        }

        public static string RestoreLegacyFolder
        {
            get { return nameof(RestoreLegacyFolder); }
        }

        public static string ServerConfigurationFile
        {
            get { return nameof(ServerConfigurationFile); }
        }

        public static string ServicesUrlReservation
        {
            get { return nameof(ServicesUrlReservation); }
        }

        public static string SqlServerBackup
        {
            get { return nameof(SqlServerBackup); }
        }

        public static string SqlServerLoginAdjustment
        {
            get { return nameof(SqlServerLoginAdjustment); }
        }

        public static string UninstallCertificate
        {
            get { return nameof(UninstallCertificate); }
        }

        public static string UnregisterLegacyStation
        {
            get { return nameof(UnregisterLegacyStation); }
        }

        public static string WindowsService
        {
            get { return nameof(WindowsService); }
        }

        public static string WindowsUser
        {
            get { return nameof(WindowsUser); }
        }

        public static string WriteDeploymentShareRegistryValue
        {
            get { return nameof(WriteDeploymentShareRegistryValue); }
        }

        public static string WriteServiceDiscoveryFile
        {
            get { return nameof(WriteServiceDiscoveryFile); }
        }

        public static string XgClientConfigurationMigration
        {
            get { return nameof(XgClientConfigurationMigration); }
        }

        public static string XgServerConfigurationMigration
        {
            get { return nameof(XgServerConfigurationMigration); }
        }

        public static string XgVirtualization
        {
            get { return nameof(XgVirtualization); }
        }
    }
}
