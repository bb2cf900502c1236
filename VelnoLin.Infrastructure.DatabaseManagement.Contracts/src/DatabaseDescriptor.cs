using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// Where a database lives and how to log on to it.
    /// </summary>
    public class DatabaseDescriptor
    {
        public const string MasterDatabaseName = "master";

        public DatabaseSystemName DatabaseSystem { get; set; } = DatabaseSystemName.SqlServer;

        public string ServerHostName { get; set; }

        public string ServerInstanceName { get; set; }

        public int? ServerPort { get; set; }

        /// <summary>
        /// An explicit data source ("host\instance,port"); when empty it is built from host, instance and port.
        /// </summary>
        public string DataSource
        {
            get => string.IsNullOrWhiteSpace(_dataSource) ? BuildDataSource(ServerHostName, ServerInstanceName, ServerPort) : _dataSource;
            set => _dataSource = value;
        }

        public string DatabaseName { get; set; }

        public bool UseIntegratedSecurity { get; set; }

        public string User { get; set; }

        public string Password { get; set; }

        private string _dataSource;

        /// <summary>
        /// "host\instance,port"; the instance part is left out for a default instance and the port when none is given.
        /// </summary>
        public static string BuildDataSource(string serverHostName, string serverInstanceName, int? serverPort)
        {
            var sb = new StringBuilder(string.IsNullOrWhiteSpace(serverHostName) ? "." : serverHostName.Trim());
            if (!string.IsNullOrWhiteSpace(serverInstanceName))
            {
                sb.Append('\\').Append(serverInstanceName.Trim());
            }

            if (serverPort.HasValue && serverPort.Value > 0)
            {
                sb.Append(',').Append(serverPort.Value.ToString(CultureInfo.InvariantCulture));
            }

            return sb.ToString();
        }

        /// <summary>
        /// The SQL Server connection string of this descriptor.
        /// </summary>
        public string BuildConnectionString()
        {
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = DataSource,
                IntegratedSecurity = UseIntegratedSecurity
            };

            if (!string.IsNullOrEmpty(DatabaseName))
            {
                builder.InitialCatalog = DatabaseName;
            }

            if (!UseIntegratedSecurity)
            {
                builder.UserID = User ?? string.Empty;
                builder.Password = Password ?? string.Empty;
            }

            return builder.ConnectionString;
        }

        /// <summary>
        /// The descriptor for a log with the password masked.
        /// </summary>
        public string ToLogMessage()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "DatabaseSystem={0}; DataSource={1}; Database={2}; IntegratedSecurity={3}; User={4}; Password={5}",
                DatabaseSystem, DataSource, DatabaseName, UseIntegratedSecurity, User,
                string.IsNullOrEmpty(Password) ? string.Empty : "*****");
        }

        public override string ToString()
        {
            return ToLogMessage();
        }
    }
}
