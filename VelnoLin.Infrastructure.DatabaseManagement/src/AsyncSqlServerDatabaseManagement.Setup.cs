using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.SqlServer;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// Creating databases, logins, users, backups and running scripts on a SQL Server instance. Names of
    /// databases, logins and users are quoted with QUOTENAME; values go as parameters.
    /// </summary>
    public static partial class AsyncSqlServerDatabaseManagement
    {
        /// <summary>
        /// Multiline makes ^ and $ match at each line, so only a line holding GO alone (any case,
        /// spaces allowed) separates batches. A line "GO 2" is not a separator.
        /// </summary>
        private static readonly Regex GoSeparator = new Regex(@"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);

        /// <summary>Sets the password of an existing SQL login.</summary>
        public static Task SetLoginPasswordAsync(DatabaseDescriptor masterDatabaseDescriptor, string loginName, string password, CancellationToken cancellationToken)
        {
            // DDL takes no parameters, so the statement is built in SQL from parameters.
            // QUOTENAME(@password, '''') wraps the password in single quotes and doubles any
            // inside.
            return ExecuteDynamicAsync(masterDatabaseDescriptor,
                "DECLARE @sql nvarchar(max) = N'ALTER LOGIN ' + QUOTENAME(@login) + N' WITH PASSWORD = ' + QUOTENAME(@password, '''') + N', CHECK_POLICY = OFF'; EXEC (@sql);",
                cancellationToken, ("@login", loginName), ("@password", password));
        }

        /// <summary>Whether the database exists on the instance.</summary>
        public static async Task<bool> DoesDatabaseExistAsync(DatabaseDescriptor masterDatabaseDescriptor, string databaseName, CancellationToken cancellationToken)
        {
            using (var connection = new SqlConnection(masterDatabaseDescriptor.BuildConnectionString()))
            using (var command = new SqlCommand("SELECT COUNT(*) FROM sys.databases WHERE name = @name", connection))
            {
                // 128 characters matches the sysname length of database names.
                command.Parameters.Add("@name", SqlDbType.NVarChar, 128).Value = databaseName;
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
                return Convert.ToInt32(await command.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false)) > 0;
            }
        }

        /// <summary>
        /// Creates the database when it is missing and gives it its owner, creates each user for its login with its
        /// roles (and, where asked, makes the database the login's default), and drops the users to drop.
        /// </summary>
        public static async Task<IReadOnlyCollection<SqlAccountModification>> SetupDatabaseAsync(DatabaseDescriptor masterDatabaseDescriptor,
            string databaseName, string ownerLoginName, IEnumerable<SetupDatabaseUserDescriptor> users, IEnumerable<string> usersToDrop,
            CancellationToken cancellationToken)
        {
            if (masterDatabaseDescriptor == null) throw new ArgumentNullException(nameof(masterDatabaseDescriptor));
            if (string.IsNullOrWhiteSpace(databaseName)) throw new ArgumentException("A database name is required.", nameof(databaseName));

            var results = new List<SqlAccountModification>();
            // Created only when missing, so the setup can run again on an existing database.
            if (!await DoesDatabaseExistAsync(masterDatabaseDescriptor, databaseName, cancellationToken).ConfigureAwait(false))
            {
                await ExecuteDynamicAsync(masterDatabaseDescriptor, "DECLARE @sql nvarchar(max) = N'CREATE DATABASE ' + QUOTENAME(@db); EXEC (@sql);",
                    cancellationToken, ("@db", databaseName)).ConfigureAwait(false);
            }

            // The statements below run in the target database. Login settings still go through the
            // master descriptor.
            var database = WithDatabase(masterDatabaseDescriptor, databaseName);
            if (!string.IsNullOrEmpty(ownerLoginName))
            {
                // DB_NAME() is the connection's database, which is the target here.
                await ExecuteDynamicAsync(database, "DECLARE @sql nvarchar(max) = N'ALTER AUTHORIZATION ON DATABASE::' + QUOTENAME(DB_NAME()) + N' TO ' + QUOTENAME(@owner); EXEC (@sql);",
                    cancellationToken, ("@owner", ownerLoginName)).ConfigureAwait(false);
            }

            foreach (var user in users ?? Enumerable.Empty<SetupDatabaseUserDescriptor>())
            {
                cancellationToken.ThrowIfCancellationRequested();
                // The batch returns 1 when it created the user and 0 when the user existed. The
                // user is created for the login of the same name.
                var created = Convert.ToInt32(await ExecuteScalarAsync(database,
                    "IF DATABASE_PRINCIPAL_ID(@user) IS NULL BEGIN DECLARE @sql nvarchar(max) = N'CREATE USER ' + QUOTENAME(@user) + N' FOR LOGIN ' + QUOTENAME(@user); EXEC (@sql); SELECT 1 END ELSE SELECT 0",
                    cancellationToken, ("@user", user.UserName)).ConfigureAwait(false)) == 1;

                // Null roles mean none. Values not mapped in ToRoleName become db_owner.
                foreach (var role in user.DatabaseRoles ?? new SqlServerDatabaseRoleNames[0])
                {
                    await ExecuteDynamicAsync(database, "DECLARE @sql nvarchar(max) = N'ALTER ROLE ' + QUOTENAME(@role) + N' ADD MEMBER ' + QUOTENAME(@user); EXEC (@sql);",
                        cancellationToken, ("@role", ToRoleName(role)), ("@user", user.UserName)).ConfigureAwait(false);
                }

                if (user.IsDefaultDatabaseForLogin)
                {
                    // The default database is a login property, so it is set in master.
                    await ExecuteDynamicAsync(masterDatabaseDescriptor, "DECLARE @sql nvarchar(max) = N'ALTER LOGIN ' + QUOTENAME(@user) + N' WITH DEFAULT_DATABASE = ' + QUOTENAME(@db); EXEC (@sql);",
                        cancellationToken, ("@user", user.UserName), ("@db", databaseName)).ConfigureAwait(false);
                }

                // Updated means the user existed before; roles were added either way.
                results.Add(new SqlAccountModification(user.UserName, created ? SqlAccountModificationType.Created : SqlAccountModificationType.Updated));
            }

            foreach (var user in usersToDrop ?? Enumerable.Empty<string>())
            {
                cancellationToken.ThrowIfCancellationRequested();
                var dropped = Convert.ToInt32(await ExecuteScalarAsync(database,
                    "IF DATABASE_PRINCIPAL_ID(@user) IS NOT NULL BEGIN DECLARE @sql nvarchar(max) = N'DROP USER ' + QUOTENAME(@user); EXEC (@sql); SELECT 1 END ELSE SELECT 0",
                    cancellationToken, ("@user", user)).ConfigureAwait(false)) == 1;
                // NoModification means the user was not in the database.
                results.Add(new SqlAccountModification(user, dropped ? SqlAccountModificationType.Dropped : SqlAccountModificationType.NoModification));
            }

            return results;
        }

        /// <summary>
        /// Drops the login when it exists and creates it again: a Windows login for Windows accounts, else a SQL login
        /// with its password; admin accounts become sysadmin.
        /// </summary>
        public static async Task RecreateLoginAsync(DatabaseDescriptor masterDatabaseDescriptor, SqlServerAccount account, string defaultDatabase, CancellationToken cancellationToken)
        {
            await DropLoginAsync(masterDatabaseDescriptor, account.LoginName, cancellationToken).ConfigureAwait(false);
            // && binds tighter than ||: Windows accounts, and SqlAdmin accounts without a
            // password, get a Windows login.
            var isWindowsLogin = account.SqlServerAccountType == SqlServerAccountType.WindowsUserAccount || account.SqlServerAccountType == SqlServerAccountType.SqlAdmin && string.IsNullOrEmpty(account.Password);
            if (isWindowsLogin)
            {
                await ExecuteDynamicAsync(masterDatabaseDescriptor, "DECLARE @sql nvarchar(max) = N'CREATE LOGIN ' + QUOTENAME(@login) + N' FROM WINDOWS WITH DEFAULT_DATABASE = ' + QUOTENAME(@db); EXEC (@sql);",
                    cancellationToken, ("@login", account.LoginName), ("@db", defaultDatabase ?? DatabaseDescriptor.MasterDatabaseName)).ConfigureAwait(false);
            }
            else
            {
                await ExecuteDynamicAsync(masterDatabaseDescriptor, "DECLARE @sql nvarchar(max) = N'CREATE LOGIN ' + QUOTENAME(@login) + N' WITH PASSWORD = ' + QUOTENAME(@password, '''') + N', CHECK_POLICY = OFF, DEFAULT_DATABASE = ' + QUOTENAME(@db); EXEC (@sql);",
                    cancellationToken, ("@login", account.LoginName), ("@password", account.Password ?? string.Empty), ("@db", defaultDatabase ?? DatabaseDescriptor.MasterDatabaseName)).ConfigureAwait(false);
            }

            // SqlAdmin accounts become sysadmin whether they got a Windows or a SQL login.
            if (account.SqlServerAccountType == SqlServerAccountType.Admin || account.SqlServerAccountType == SqlServerAccountType.SqlAdmin)
            {
                await ExecuteDynamicAsync(masterDatabaseDescriptor, "DECLARE @sql nvarchar(max) = N'ALTER SERVER ROLE sysadmin ADD MEMBER ' + QUOTENAME(@login); EXEC (@sql);",
                    cancellationToken, ("@login", account.LoginName)).ConfigureAwait(false);
            }
        }

        /// <summary>Drops the login when it exists.</summary>
        public static Task DropLoginAsync(DatabaseDescriptor masterDatabaseDescriptor, string loginName, CancellationToken cancellationToken)
        {
            // Dropping a login that does not exist is no error.
            return ExecuteDynamicAsync(masterDatabaseDescriptor,
                "IF SUSER_ID(@login) IS NOT NULL BEGIN DECLARE @sql nvarchar(max) = N'DROP LOGIN ' + QUOTENAME(@login); EXEC (@sql); END",
                cancellationToken, ("@login", loginName));
        }

        /// <summary>Runs a script file on the database, batch by batch (batches end at a line GO).</summary>
        public static async Task ExecuteScriptFileAsync(DatabaseDescriptor databaseDescriptor, string scriptFile, CancellationToken cancellationToken)
        {
            var script = File.ReadAllText(scriptFile);
            // All batches share one connection, so session settings and temporary tables carry
            // from one batch to the next.
            using (var connection = new SqlConnection(databaseDescriptor.BuildConnectionString()))
            {
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
                foreach (var batch in SplitBatches(script))
                {
                    // CommandTimeout 0 means no time limit, for long scripts.
                    using (var command = new SqlCommand(batch, connection) { CommandTimeout = 0 })
                    {
                        await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>Takes a full backup of the database into the file.</summary>
        public static Task BackupDatabaseAsync(DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string backupFile, CancellationToken cancellationToken)
        {
            // The file path stays a real parameter of sp_executesql. INIT overwrites backup sets
            // in the file; COPY_ONLY leaves the database's backup sequence as it is.
            return ExecuteDynamicAsync(masterDatabaseDescriptor,
                "DECLARE @sql nvarchar(max) = N'BACKUP DATABASE ' + QUOTENAME(@db) + N' TO DISK = @file WITH INIT, COPY_ONLY'; EXEC sp_executesql @sql, N'@file nvarchar(4000)', @file;",
                cancellationToken, ("@db", databaseName), ("@file", backupFile));
        }

        /// <summary>Restores the backup file into the database (replacing it), its files moved into the target folder.</summary>
        public static async Task RestoreDatabaseAsync(DatabaseDescriptor masterDatabaseDescriptor, string backupFile, string databaseName, string targetFolder, CancellationToken cancellationToken)
        {
            // Each file in the backup is moved to targetFolder\<db>_<logical name><original
            // extension>. For example, db "Main", logical "Main_log", physical "x.ldf" gives
            // "Main_Main_log.ldf".
            var moves = new List<string>();
            using (var connection = new SqlConnection(masterDatabaseDescriptor.BuildConnectionString()))
            using (var command = new SqlCommand("RESTORE FILELISTONLY FROM DISK = @file", connection))
            {
                command.Parameters.Add("@file", SqlDbType.NVarChar, 4000).Value = backupFile;
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
                using (var reader = await command.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false))
                {
                    while (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                    {
                        var logicalName = reader.GetString(reader.GetOrdinal("LogicalName"));
                        var extension = Path.GetExtension(reader.GetString(reader.GetOrdinal("PhysicalName")));
                        // Quotes are doubled once for the literals in the RESTORE statement.
                        moves.Add($"MOVE N'{logicalName.Replace("'", "''")}' TO N'{Path.Combine(targetFolder, databaseName + "_" + logicalName + extension).Replace("'", "''")}'");
                    }
                }
            }

            // REPLACE overwrites an existing database of that name.
            var sql = "DECLARE @sql nvarchar(max) = N'RESTORE DATABASE ' + QUOTENAME(@db) + N' FROM DISK = @file WITH REPLACE" +
                      (moves.Count > 0 ? ", " + string.Join(", ", moves).Replace("'", "''") : string.Empty) +
                      "'; EXEC sp_executesql @sql, N'@file nvarchar(4000)', @file;";
            await ExecuteDynamicAsync(masterDatabaseDescriptor, sql, cancellationToken, ("@db", databaseName), ("@file", backupFile)).ConfigureAwait(false);
        }

        /// <summary>The batches of a script: the text between the lines GO, blank batches left out.</summary>
        internal static IEnumerable<string> SplitBatches(string script) => GoSeparator.Split(script).Where(b => !string.IsNullOrWhiteSpace(b));

        private static DatabaseDescriptor WithDatabase(DatabaseDescriptor descriptor, string databaseName)
        {
            var copy = descriptor.Copy();
            copy.DatabaseName = databaseName;
            return copy;
        }

        /// <summary>
        /// Every value not listed maps to db_owner.
        /// </summary>
        private static string ToRoleName(SqlServerDatabaseRoleNames role)
        {
            switch (role)
            {
                case SqlServerDatabaseRoleNames.DataReader: return "db_datareader";
                case SqlServerDatabaseRoleNames.DataWriter: return "db_datawriter";
                case SqlServerDatabaseRoleNames.DdlAdmin: return "db_ddladmin";
                default: return "db_owner";
            }
        }

        private static async Task ExecuteDynamicAsync(DatabaseDescriptor descriptor, string sql, CancellationToken cancellationToken, params (string Name, string Value)[] parameters)
        {
            // The scalar result is discarded.
            await ExecuteScalarAsync(descriptor, sql, cancellationToken, parameters).ConfigureAwait(false);
        }

        private static async Task<object> ExecuteScalarAsync(DatabaseDescriptor descriptor, string sql, CancellationToken cancellationToken, params (string Name, string Value)[] parameters)
        {
            // Every call opens its own connection.
            using (var connection = new SqlConnection(descriptor.BuildConnectionString()))
            using (var command = new SqlCommand(sql, connection) { CommandTimeout = 0 })
            {
                foreach (var (name, value) in parameters)
                {
                    // Every value is sent as nvarchar(4000); null goes as DBNull.
                    command.Parameters.Add(name, SqlDbType.NVarChar, 4000).Value = (object)value ?? DBNull.Value;
                }

                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
                return await command.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
