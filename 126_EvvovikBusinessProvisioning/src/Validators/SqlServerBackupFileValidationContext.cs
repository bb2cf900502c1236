/*
 * Gives the backup-file validator two inputs: the backup file path, read from the server
 * provisioning model under a short read access, and the internal version number of the target SQL
 * Server, obtained asynchronously from the SQL Server info provider. Each access fetches fresh
 * values; nothing is cached.
 */
namespace Evvovik.Business.Provisioning.Validators
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Models.Access;

    using Contracts;
    using Model;

    public class SqlServerBackupFileValidationContext
    {
        private readonly IModelAccessProvider<ServerProvisioningModel> _serverModelAccess;
        private readonly ISqlServerInfoProvider _sqlServerInfoProvider;

        public SqlServerBackupFileValidationContext(ISqlServerInfoProvider sqlServerInfoProvider,
            IModelAccessProvider<ServerProvisioningModel> serverModelAccess)
        {
            _sqlServerInfoProvider = sqlServerInfoProvider ?? throw new ArgumentNullException(nameof(sqlServerInfoProvider));
            _serverModelAccess = serverModelAccess ?? throw new ArgumentNullException(nameof(serverModelAccess));
        }

        public string XGSqlDatabaseBackupFileLocation
        {
            get
            {
                using (_serverModelAccess.AccessForRead(out var serverModel))
                {
                    return serverModel.XGBackupFilePath;
                }
            }
        }

        /// <summary>
        /// The validator compares this target version with the backup's own internal version.
        /// </summary>
        public async Task<int> GetTargetInternalSqlServerVersionAsync(CancellationToken cancellationToken)
        {
            return await _sqlServerInfoProvider.GetInternalSqlServerVersionAsync(cancellationToken).ConfigureAwait(false);
        }
    }
}
