using System;
using System.Configuration;
using System.IO;
using System.Threading.Tasks;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace Evvovik.Business.Provisioning.Model
{
    /// <summary>
    /// What an installed server tells of its environment.
    /// </summary>
    public class EnvironmentInfo
    {
        public EnvironmentInfo(DatabaseDescriptor databaseDescriptor)
        {
            DatabaseDescriptor = databaseDescriptor;
        }

        /// <summary>The database the server's data services use (SQL Server).</summary>
        public DatabaseDescriptor DatabaseDescriptor { get; }
    }

    /// <summary>
    /// Reads the environment of the server installed in a folder from its program configuration
    /// (SidexisRestService.exe.config): the appSetting DataServices.ConnectionString names its SQL Server database.
    /// </summary>
    public class EnvironmentVerifier
    {
        public const string ServerProgramFileName = "SidexisRestService.exe";
        public const string ConnectionStringKey = "DataServices.ConnectionString";

        private readonly string _installLocation;

        public EnvironmentVerifier(string installLocation)
        {
            _installLocation = installLocation ?? throw new ArgumentNullException(nameof(installLocation));
        }

        public Task<EnvironmentInfo> GetEnvironmentInfo()
        {
            return Task.Run(() =>
            {
                var configFile = Path.Combine(_installLocation, ServerProgramFileName + ".config");
                if (!File.Exists(configFile))
                {
                    throw new FileNotFoundException($"The server's configuration '{configFile}' does not exist.", configFile);
                }

                var configuration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = configFile }, ConfigurationUserLevel.None);
                var connectionString = configuration.AppSettings.Settings[ConnectionStringKey]?.Value;
                if (string.IsNullOrWhiteSpace(connectionString))
                {
                    throw new InvalidOperationException($"'{configFile}' names no SQL Server database ({ConnectionStringKey}).");
                }

                return new EnvironmentInfo(new SqlServerDatabaseDescriptorBuilder().PopulateByConnectionString(connectionString).Build());
            });
        }
    }
}
