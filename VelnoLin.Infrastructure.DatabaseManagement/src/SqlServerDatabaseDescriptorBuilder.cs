using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// Builds a SQL Server <see cref="DatabaseDescriptor"/> step by step.
    /// </summary>
    public class SqlServerDatabaseDescriptorBuilder
    {
        private readonly DatabaseDescriptor _descriptor = new DatabaseDescriptor { DatabaseSystem = DatabaseSystemName.SqlServer };

        public SqlServerDatabaseDescriptorBuilder WithServerHostName(string serverHostName)
        {
            _descriptor.ServerHostName = serverHostName;
            return this;
        }

        public SqlServerDatabaseDescriptorBuilder WithServerInstanceName(string serverInstanceName)
        {
            _descriptor.ServerInstanceName = serverInstanceName;
            return this;
        }

        /// <summary>
        /// The TCP port; null addresses the instance by name (SQL Browser), as for a local server.
        /// </summary>
        public SqlServerDatabaseDescriptorBuilder WithServerPort(int? serverPort)
        {
            _descriptor.ServerPort = serverPort;
            return this;
        }

        /// <summary>
        /// A complete data source ("host\instance" or "host\instance,port") instead of host, instance and port.
        /// </summary>
        public SqlServerDatabaseDescriptorBuilder WithDataSource(string dataSource)
        {
            _descriptor.DataSource = dataSource;
            return this;
        }

        public SqlServerDatabaseDescriptorBuilder WithDatabaseName(string databaseName)
        {
            _descriptor.DatabaseName = databaseName;
            return this;
        }

        public SqlServerDatabaseDescriptorBuilder WithMasterDatabaseName()
        {
            return WithDatabaseName(DatabaseDescriptor.MasterDatabaseName);
        }

        public SqlServerDatabaseDescriptorBuilder WithUseIntegratedSecurity(bool useIntegratedSecurity)
        {
            _descriptor.UseIntegratedSecurity = useIntegratedSecurity;
            return this;
        }

        public SqlServerDatabaseDescriptorBuilder WithUserName(string userName)
        {
            _descriptor.User = userName;
            return this;
        }

        public SqlServerDatabaseDescriptorBuilder WithPassword(string password)
        {
            _descriptor.Password = password;
            return this;
        }

        /// <summary>
        /// Takes data source, database, integrated security, user and password from a SQL Server connection string.
        /// </summary>
        public SqlServerDatabaseDescriptorBuilder PopulateByConnectionString(string connectionString)
        {
            var builder = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString ?? string.Empty);
            return WithDataSource(builder.DataSource)
                .WithDatabaseName(string.IsNullOrEmpty(builder.InitialCatalog) ? null : builder.InitialCatalog)
                .WithUseIntegratedSecurity(builder.IntegratedSecurity)
                .WithUserName(builder.IntegratedSecurity ? null : builder.UserID)
                .WithPassword(builder.IntegratedSecurity ? null : builder.Password);
        }

        /// <summary>
        /// A copy of the descriptor built so far; the builder can go on without changing it.
        /// </summary>
        public DatabaseDescriptor Build()
        {
            return _descriptor.Copy();
        }
    }
}
