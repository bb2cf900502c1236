using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Points an NHibernate configuration file at a database, reached through the SQL Server
    /// instance's full name ("host\instance") with a SQL login.
    /// </summary>
    public class HibernateConfigurationRequest : IHibernateConfiguration
    {
        public HibernateConfigurationRequest(string configFile, string sqlServerInstanceFullName, string databaseName, string userName, string password)
        {
            ConfigFile = configFile;
            SqlServerInstanceFullName = sqlServerInstanceFullName;
            DatabaseName = databaseName;
            UserName = userName;
            Password = password;
        }

        public string ConfigFile { get; }

        public string SqlServerInstanceFullName { get; }

        public string DatabaseName { get; }

        public string UserName { get; }

        public string Password { get; }

        /// <summary>
        /// Builds a new descriptor on each read from the current values. With integrated security
        /// off, UserName and Password are the login.
        /// </summary>
        public DatabaseDescriptor DatabaseDescriptor => new SqlServerDatabaseDescriptorBuilder()
            .WithDataSource(SqlServerInstanceFullName)
            .WithDatabaseName(DatabaseName)
            .WithUseIntegratedSecurity(false)
            .WithUserName(UserName)
            .WithPassword(Password)
            .Build();
    }
}
