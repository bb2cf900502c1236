using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// Checks against a running SQL Server instance.
    /// </summary>
    public static partial class AsyncSqlServerDatabaseManagement
    {
        /// <summary>
        /// Whether the login of <paramref name="databaseDescriptor"/> is a member of the server role <paramref name="role"/>.
        /// Connection or login failures throw.
        /// </summary>
        public static async Task<bool> DoesDescriptorUserHaveSqlServerRoleAsync(DatabaseDescriptor databaseDescriptor,
            SqlServerRoleDescriptor role, CancellationToken cancellationToken)
        {
            if (databaseDescriptor == null) throw new ArgumentNullException(nameof(databaseDescriptor));
            if (role == null) throw new ArgumentNullException(nameof(role));

            using (var connection = new SqlConnection(databaseDescriptor.BuildConnectionString()))
            using (var command = new SqlCommand("SELECT IS_SRVROLEMEMBER(@role)", connection))
            {
                // Server role names are sysname, which is nvarchar(128).
                command.Parameters.Add("@role", SqlDbType.NVarChar, 128).Value = role.RoleName;
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
                var result = await command.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false);
                // IS_SRVROLEMEMBER yields 1 for a member, 0 for a non-member, and NULL for an
                // unknown role or login, so anything but 1 counts as not a member.
                return result != null && result != DBNull.Value && Convert.ToInt32(result) == 1;
            }
        }

        /// <summary>
        /// Connects with <paramref name="databaseDescriptor"/> and compares the machine and instance the server
        /// reports with the ones the descriptor names (host names that denote this machine count as equal; an empty
        /// instance name is the default instance MSSQLSERVER).
        /// </summary>
        public static async Task<(bool IsExpectedInstance, string ExpectedMachineName, string ExpectedInstanceName, string MachineName, string InstanceName)>
            CheckForIsExpectedInstanceAsync(this DatabaseDescriptor databaseDescriptor, CancellationToken cancellationToken)
        {
            if (databaseDescriptor == null) throw new ArgumentNullException(nameof(databaseDescriptor));

            string machineName;
            string instanceName;
            using (var connection = new SqlConnection(databaseDescriptor.BuildConnectionString()))
            using (var command = new SqlCommand(
                "SELECT CAST(SERVERPROPERTY('MachineName') AS nvarchar(128)), CAST(SERVERPROPERTY('InstanceName') AS nvarchar(128))", connection))
            {
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
                using (var reader = await command.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false))
                {
                    // A SELECT without FROM returns exactly one row, so the result of ReadAsync is
                    // not checked.
                    await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
                    // SERVERPROPERTY('InstanceName') is NULL on a default instance. Empty here
                    // becomes MSSQLSERVER in CompareInstance.
                    machineName = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
                    instanceName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                }
            }

            return CompareInstance(databaseDescriptor, machineName, instanceName);
        }

        /// <summary>
        /// Returns (match, expected machine, expected instance, reported machine, reported
        /// instance). Instance names are trimmed, blank means MSSQLSERVER, and case is ignored.
        /// </summary>
        internal static (bool, string, string, string, string) CompareInstance(DatabaseDescriptor databaseDescriptor, string machineName, string instanceName)
        {
            const string defaultInstanceName = "MSSQLSERVER";
            var expectedMachineName = databaseDescriptor.ServerHostName;
            var expectedInstanceName = string.IsNullOrWhiteSpace(databaseDescriptor.ServerInstanceName) ? defaultInstanceName : databaseDescriptor.ServerInstanceName.Trim();
            var actualInstanceName = string.IsNullOrWhiteSpace(instanceName) ? defaultInstanceName : instanceName.Trim();

            // A descriptor naming this machine only requires the server to report this machine
            // too. Otherwise only the first DNS label is compared, ignoring case:
            // "db01.corp.local" matches a reported "DB01".
            var sameMachine = NetworkHostHandler.IsOnLocalHostFast(expectedMachineName)
                ? NetworkHostHandler.IsOnLocalHostFast(machineName)
                : string.Equals(expectedMachineName?.Split('.')[0], machineName, StringComparison.OrdinalIgnoreCase);
            var sameInstance = string.Equals(expectedInstanceName, actualInstanceName, StringComparison.OrdinalIgnoreCase);

            return (sameMachine && sameInstance, expectedMachineName, expectedInstanceName, machineName, actualInstanceName);
        }
    }
}
