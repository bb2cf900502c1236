using System;
using System.Configuration;
using System.IO;

namespace VelnoLin.Data.Management
{
    /// <summary>
    /// Where the server keeps its records, from the appSettings of the server's configuration: the SQLite database
    /// file in the server's data folder (the default), or a SQL Server database when "DataServices.Database" says
    /// "SqlServer" and "DataServices.ConnectionString" names it. A relative data folder is taken from the program's folder.
    /// </summary>
    public class DatabaseSettings
    {
        public const string DatabaseKey = "DataServices.Database";
        public const string ConnectionStringKey = "DataServices.ConnectionString";
        public const string DataFolderKey = "DataServices.DataFolder";
        public const string DatabaseFileName = "Sidexis.db";
        public const string SqlServer = "SqlServer";

        /// <summary>The data folder: "Evvovik\Data" in the machine's program data, unless the configuration names one.</summary>
        public static string DefaultDataFolder => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evvovik", "Data");

        public bool UseSqlServer { get; set; }

        public string ConnectionString { get; set; }

        public string DataFolder { get; set; } = DefaultDataFolder;

        public string DatabaseFilePath => Path.Combine(DataFolder, DatabaseFileName);

        public static DatabaseSettings FromConfiguration()
        {
            var settings = ConfigurationManager.AppSettings;
            var result = new DatabaseSettings
            {
                UseSqlServer = string.Equals(settings[DatabaseKey], SqlServer, StringComparison.OrdinalIgnoreCase),
                ConnectionString = settings[ConnectionStringKey]
            };

            if (!string.IsNullOrWhiteSpace(settings[DataFolderKey]))
                result.DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Environment.ExpandEnvironmentVariables(settings[DataFolderKey]));

            if (result.UseSqlServer && string.IsNullOrWhiteSpace(result.ConnectionString))
                throw new ConfigurationErrorsException($"The SQL Server database needs the setting '{ConnectionStringKey}'.");

            return result;
        }
    }
}
