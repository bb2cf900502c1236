using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Model
{
    /// <summary>
    /// Describes the migration of the database of the earlier product.
    /// </summary>
    public interface IDBMigration
    {
        string DatabaseServerLocation { get; }

        string HibernateCfgPathS4 { get; }

        string HibernateCfgPathXg { get; }

        bool IsMigrationRestart { get; }

        DatabaseDescriptor MasterDatabaseDescriptor { get; }

        string S4DatabaseKey { get; }

        string S4DatabaseLoginKey { get; }

        string S4DatabaseName { get; }

        /// <summary>
        /// Assert on this object throws until a target version with both ids and a version text has
        /// been configured.
        /// </summary>
        VersionInfo VersionInfo { get; }

        string XGPDataPath { get; }
    }
}
