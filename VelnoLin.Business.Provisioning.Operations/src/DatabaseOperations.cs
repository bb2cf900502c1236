using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.SqlServer;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Creates the database when it is missing and runs the script that creates or updates its schema.
    /// </summary>
    public static class PopulateDatabaseOperations
    {
        public static async Task<List<string>> PopulateDatabaseAsync(IPopulateDatabase populate, CancellationToken cancellationToken)
        {
            if (populate == null) throw new ArgumentNullException(nameof(populate));
            // Checked before any database work, so a missing script does not leave behind a newly
            // created, empty database.
            if (!File.Exists(populate.ScriptFilePath)) throw new FileNotFoundException($"The database script '{populate.ScriptFilePath}' does not exist.", populate.ScriptFilePath);

            var infos = new List<string>();
            // The database is created only when it is missing, but the script runs in both cases,
            // so the script has to cope with an existing schema.
            if (!await AsyncSqlServerDatabaseManagement.DoesDatabaseExistAsync(populate.MasterDatabaseDescriptor, populate.Database, cancellationToken).ConfigureAwait(false))
            {
                // Owner, user adjustments and user drops are null here, so this call only creates
                // the database.
                await AsyncSqlServerDatabaseManagement.SetupDatabaseAsync(populate.MasterDatabaseDescriptor, populate.Database, null, null, null, cancellationToken).ConfigureAwait(false);
                infos.Add($"Database '{populate.Database}' created on '{populate.FullyQualifiedInstanceName}'.");
            }

            // The script runs against TargetDatabaseDescriptor, while the existence check and the
            // creation go through the master descriptor.
            await AsyncSqlServerDatabaseManagement.ExecuteScriptFileAsync(populate.TargetDatabaseDescriptor, populate.ScriptFilePath, cancellationToken).ConfigureAwait(false);
            infos.Add($"Script '{populate.ScriptFilePath}' executed on database '{populate.Database}' ({populate.FullyQualifiedInstanceName}), target version {populate.TargetVersion}.");
            return infos;
        }
    }

    /// <summary>
    /// Runs the script of the earlier product's database unless the database holds tables already.
    /// </summary>
    public static class PopulateLegacyDatabaseOperations
    {
        public static void PopulateLegacyDatabase(IPopulateLegacyDatabase populate, out bool wasDatabasePopulated, CancellationToken cancellationToken)
        {
            if (populate == null) throw new ArgumentNullException(nameof(populate));

            using (var connection = new SqlConnection(populate.TargetDatabaseDescriptor.BuildConnectionString()))
            using (var command = new SqlCommand("SELECT COUNT(*) FROM sys.tables", connection))
            {
                connection.Open();
                // Any table at all, in any schema, counts as populated, and the script is then
                // skipped.
                wasDatabasePopulated = Convert.ToInt32(command.ExecuteScalar()) > 0;
            }

            if (wasDatabasePopulated)
            {
                return;
            }

            // Cancellation is checked only after the count, not during it.
            cancellationToken.ThrowIfCancellationRequested();
            // Blocks on the async call, because a method with an out parameter cannot be async.
            AsyncSqlServerDatabaseManagement.ExecuteScriptFileAsync(populate.TargetDatabaseDescriptor, populate.ScriptFilePathAndName, cancellationToken).GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// Creates a database with its owner and users, and drops the users no longer wanted.
    /// </summary>
    public static class SetupDatabaseOperations
    {
        public static Task<IReadOnlyCollection<SqlAccountModification>> SetupDatabaseAsync(ISetupDatabase setup, CancellationToken cancellationToken)
        {
            if (setup == null) throw new ArgumentNullException(nameof(setup));
            return AsyncSqlServerDatabaseManagement.SetupDatabaseAsync(setup.MasterDatabaseDescriptor, setup.DatabaseName, setup.DatabaseOwnerLoginName,
                setup.DatabaseUserAdjustmentDescriptors, setup.UserDropDescriptors, cancellationToken);
        }
    }

    /// <summary>
    /// Recreates the SQL Server logins the product uses and drops the ones it no longer uses.
    /// </summary>
    public static class SqlServerLoginAdjustmentOperations
    {
        public static async Task AdjustSqlServerLoginsAsync(ISqlServerLoginAdjustment adjustment, CancellationToken cancellationToken)
        {
            if (adjustment == null) throw new ArgumentNullException(nameof(adjustment));

            // Drops run before recreations, so a login named in both lists ends up recreated.
            // Logins are handled one at a time, and a failure stops the rest while earlier changes
            // stay.
            foreach (var login in adjustment.DropSqlServerAccounts ?? new string[0])
            {
                cancellationToken.ThrowIfCancellationRequested();
                await AsyncSqlServerDatabaseManagement.DropLoginAsync(adjustment.MasterDatabaseDescriptor, login, cancellationToken).ConfigureAwait(false);
            }

            foreach (var account in adjustment.ReCreateSqlServerAccounts ?? new SqlServerAccount[0])
            {
                cancellationToken.ThrowIfCancellationRequested();
                await AsyncSqlServerDatabaseManagement.RecreateLoginAsync(adjustment.MasterDatabaseDescriptor, account, null, cancellationToken).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Takes a full backup of a database into the target location.
    /// </summary>
    public static class DatabaseBackupOperations
    {
        public static void Backup(IDatabaseBackup backup, CancellationToken cancellationToken)
        {
            if (backup == null) throw new ArgumentNullException(nameof(backup));
            // The source descriptor's name wins. BackupDatabaseName is used when there is no
            // source descriptor or it has no name.
            var database = backup.SourceDatabaseDescriptor?.DatabaseName ?? backup.BackupDatabaseName;
            AsyncSqlServerDatabaseManagement.BackupDatabaseAsync(backup.MasterDatabaseDescriptor, database, backup.TargetLocation.FullPath, cancellationToken).GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// Restores the earlier product's database backup under the restore name, its files in the data folder.
    /// </summary>
    public static class LegacyDatabaseRestoreOperations
    {
        public static void RestoreDatabase(ILegacyDatabaseRestore restore, CancellationToken cancellationToken)
        {
            if (restore == null) throw new ArgumentNullException(nameof(restore));
            // Without a target location, the restored files go to PdataPath.
            var targetFolder = restore.TargetLocation?.Folder ?? restore.PdataPath;
            AsyncSqlServerDatabaseManagement.RestoreDatabaseAsync(restore.MasterDatabaseDescriptor, restore.SourceLocation.FullPath, restore.RestoreDatabaseName, targetFolder, cancellationToken).GetAwaiter().GetResult();
        }
    }
}
