/*
 * Bundles the parameters for the database migration step behind IDBMigration. Paths, the server
 * location, the restart flag and the version information come in through the internal constructor
 * and are exposed read-only, while the database key, login key and database name are fixed. Status
 * changes go back to the code that built the command through the supplied callback. Only code in
 * this assembly can construct it.
 */
using System;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.ProvisioningService.Contracts;
using Evvovik.Business.Provisioning.S4Migration.Keys;
using Evvovik.Data.Migration.Operations;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.S4Migration
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepDBMigrationDescription))]
    public class DbMigrationCommand : ICommand, IDBMigration
    {
        private readonly string _databaseServerLocation;
        private readonly string _hibernateCfgPathS4;
        private readonly string _hibernateCfgPathXg;
        private readonly bool _isMigrationRestart;
        private readonly Action<MigrationStatus> _onSetMigrationStatus;
        private readonly VersionInfo _versionInfo;
        private readonly string _xgDataPath;

        /// <summary>
        /// Parameter xgpDataPath is stored as _xgDataPath and is exposed as XGPDataPath. No
        /// argument is checked for null.
        /// </summary>
        internal DbMigrationCommand(string xgpDataPath, string databaseServerLocation, string hibernateCfgPathS4, string hibernateCfgPathXg,
            bool isMigrationRestart, VersionInfo versionInfo, Action<MigrationStatus> onSetMigrationStatus)
        {
            _versionInfo = versionInfo;
            _xgDataPath = xgpDataPath;
            _databaseServerLocation = databaseServerLocation;
            _hibernateCfgPathS4 = hibernateCfgPathS4;
            _hibernateCfgPathXg = hibernateCfgPathXg;
            _isMigrationRestart = isMigrationRestart;
            _onSetMigrationStatus = onSetMigrationStatus;
        }

        public string DatabaseServerLocation => _databaseServerLocation;

        public string HibernateCfgPathS4 => _hibernateCfgPathS4;

        public string HibernateCfgPathXg => _hibernateCfgPathXg;

        public bool IsMigrationRestart => _isMigrationRestart;

        /// <summary>
        /// Builds a new descriptor on every read, so a change to one instance never reaches the
        /// next. It targets the master database on DatabaseServerLocation with integrated security
        /// off, and the user is set to the S4DBAdmin login key string.
        /// </summary>
        public DatabaseDescriptor MasterDatabaseDescriptor => new DatabaseDescriptor
        {
            ServerHostName = DatabaseServerLocation,
            DatabaseName = "master",
            User = DatabaseLoginKey.S4DBAdmin,
            Password = "<db-admin-password>",
            UseIntegratedSecurity = false
        };

        public string S4DatabaseKey => DatabaseKey.S4;

        public string S4DatabaseLoginKey => DatabaseLoginKey.SidexisAdmin;

        public string S4DatabaseName => "SIDEXIS";

        public VersionInfo VersionInfo => _versionInfo;

        public string XGPDataPath => _xgDataPath;

        /// <summary>
        /// Forwards to the constructor callback; a null callback throws NullReferenceException
        /// here.
        /// </summary>
        public void SetMigrationStatus(MigrationStatus migrationStatus)
        {
            _onSetMigrationStatus.Invoke(migrationStatus);
        }
    }
}
