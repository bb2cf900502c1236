using System;
using System.Data;
using System.Data.SqlClient;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// The provisioning's settings kept in the product's database (table ProvisioningConfiguration, key and value,
    /// created on first use): the state of the database migration among them.
    /// </summary>
    public class ProvisioningConfigurationRepository
    {
        private const string MigrationStatusKey = "MigrationStatus";

        private readonly DatabaseDescriptor _databaseDescriptor;

        public ProvisioningConfigurationRepository(DatabaseDescriptor databaseDescriptor)
        {
            _databaseDescriptor = databaseDescriptor ?? throw new ArgumentNullException(nameof(databaseDescriptor));
            // Constructing the repository touches the database, so it throws if the database is
            // unreachable. The create is skipped once the table exists.
            Execute("IF OBJECT_ID(N'ProvisioningConfiguration') IS NULL CREATE TABLE ProvisioningConfiguration (ConfigKey NVARCHAR(128) NOT NULL PRIMARY KEY, ConfigValue NVARCHAR(MAX) NULL)");
        }

        public void SaveMigrationStatus(MigrationStatus migrationStatus)
        {
            // This is an upsert: a key already present is updated, otherwise it is inserted. The
            // status is stored as the enum member's name.
            Execute("UPDATE ProvisioningConfiguration SET ConfigValue = @value WHERE ConfigKey = @key; " +
                    "IF @@ROWCOUNT = 0 INSERT INTO ProvisioningConfiguration (ConfigKey, ConfigValue) VALUES (@key, @value)",
                ("@key", MigrationStatusKey), ("@value", migrationStatus.ToString()));
        }

        public MigrationStatus? GetMigrationStatus()
        {
            // ExecuteScalar gives null when no row exists and DBNull for a NULL value. The cast
            // turns both into null.
            var value = Execute("SELECT ConfigValue FROM ProvisioningConfiguration WHERE ConfigKey = @key", ("@key", MigrationStatusKey)) as string;
            // A missing row or an unknown name gives null, so renaming a MigrationStatus member
            // makes stored values unreadable.
            return Enum.TryParse(value, out MigrationStatus status) ? status : (MigrationStatus?)null;
        }

        /// <summary>Whether a migration was started and has not ended (its status is still running).</summary>
        public bool MigrationAlreadyStartedAndPending() => GetMigrationStatus() == MigrationStatus.MigrationRunning;

        /// <summary>
        /// Opens a new connection per call and returns the first column of the first row. Every
        /// parameter is sent as NVARCHAR(MAX).
        /// </summary>
        private object Execute(string sql, params (string Name, string Value)[] parameters)
        {
            using (var connection = new SqlConnection(_databaseDescriptor.BuildConnectionString()))
            using (var command = new SqlCommand(sql, connection))
            {
                foreach (var (name, value) in parameters)
                {
                    command.Parameters.Add(name, SqlDbType.NVarChar, -1).Value = value;
                }

                connection.Open();
                return command.ExecuteScalar();
            }
        }
    }
}
