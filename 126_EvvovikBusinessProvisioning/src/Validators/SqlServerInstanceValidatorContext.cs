/*
 * Exposes SQL Server facts for validation by reading the shared server provisioning model. Each
 * property getter opens its own read access scope, reads what it needs and disposes the scope when
 * it returns, so every read reflects the model at that moment. Two consecutive property reads may
 * see different model states.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.DatabaseManagement;
using Evvovik.Business.Provisioning.Contracts.SaLoginAdjustment;
using Evvovik.Business.Provisioning.Contracts.Validation;
using Evvovik.Business.Provisioning.Extensions;
using Evvovik.Business.Provisioning.Model;
using Evvovik.Business.Provisioning.Models.Access;

namespace Evvovik.Business.Provisioning.Validators
{
    public class SqlServerInstanceValidatorContext : ISqlServerInstanceValidatorContext
    {
        #region Fields
        private readonly IModelAccessProvider<ServerProvisioningModel> _modelAccessProvider;
        #endregion Fields

        #region Constructors
        public SqlServerInstanceValidatorContext(
            IModelAccessProvider<ServerProvisioningModel> modelAccessProvider)
        {
            // The model access provider is required; every getter depends on it.
            _modelAccessProvider = modelAccessProvider ?? throw new ArgumentNullException(nameof(modelAccessProvider));
        }
        #endregion Constructors

        #region Properties

        public IEnumerable<DatabaseDescriptorInfo> SeedSysAdminMasterDatabaseDescriptorCandidates
        {
            get
            {
                using (_modelAccessProvider.AccessForRead(out var model))
                {
                    // The candidate sequence is created while read access is held and returned as
                    // the scope closes.
                    return model.CreateSeedSysAdminMasterDatabaseDescriptorCandidates();
                }
            }
        }

        public bool IsSqlServerLocal
        {
            get
            {
                using (_modelAccessProvider.AccessForRead(out var model))
                {
                    // The local check uses only the model's SqlServer host name, not the instance
                    // name.
                    return NetworkHostHandler.IsOnLocalHostFast(model.SqlServer);
                }
            }
        }

        public bool IsSidexisSqlInstanceInstalledLocally
        {
            get
            {
                using (_modelAccessProvider.AccessForRead(out var model))
                {
                    // Checks this machine for the named instance on the model's server. The check
                    // runs again on every access and holds read access for its whole duration.
                    var sqlServerInstance = new SqlServerLocalInstanceHandler(model.SqlServer, model.SqlServerInstanceName);

                    return sqlServerInstance.DoesInstanceExist();
                }
            }
        }

        public int SqlServerInstancePort
        {
            get
            {
                using (_modelAccessProvider.AccessForRead(out var model))
                {
                    // Returns the port stored in the model, read under the same access scope as
                    // the other properties.
                    return model.SqlServerInstancePort;
                }
            }
        }
        #endregion Properties
    }
}
