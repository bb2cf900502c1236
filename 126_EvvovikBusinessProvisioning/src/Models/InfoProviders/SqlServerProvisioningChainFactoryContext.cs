/*
 * Answers the SQL Server chain factory's questions from the SQL Server provisioning model, with
 * each property taking a separate read. CreateSqlBackupShare and DeleteSqlBackupShareAllowed are
 * both the negation of IsSqlServerOnSidexisServer, so they always agree.
 * SetSaPasswordPossiblyRequired is true unless a Sidexis 4 server installation is involved.
 */
using Evvovik.Business.Provisioning.Contracts;
using Evvovik.Business.Provisioning.Extensions;
using Evvovik.Business.Provisioning.Models.Access;

namespace Evvovik.Business.Provisioning.Models.InfoProviders
{
    public class SqlServerProvisioningChainFactoryContext : ISqlServerProvisioningChainFactoryContext
    {
        private readonly IModelAccessProvider<SqlServerProvisioningModel> _modelAccess;

        public SqlServerProvisioningChainFactoryContext(
            IModelAccessProvider<SqlServerProvisioningModel> modelAccess)
        {
            _modelAccess = modelAccess ?? throw new System.ArgumentNullException(nameof(modelAccess));
        }

        public bool CreateSqlBackupShare
        {
            get
            {
                return _modelAccess.AccessModelForRead(model => !model.IsSqlServerOnSidexisServer);
            }
        }

        public bool DeleteSqlBackupShareAllowed
        {
            get
            {
                return _modelAccess.AccessModelForRead(model => !model.IsSqlServerOnSidexisServer);
            }
        }

        public bool SetSaPasswordPossiblyRequired
        {
            get
            {
                // Only a true IsSidexis4ServerInstallationInvolved rules out the sa password step;
                // false leaves it possible.
                using (_modelAccess.AccessForRead(out var model))
                    return !model.IsSidexis4ServerInstallationInvolved;
            }
        }
    }
}
