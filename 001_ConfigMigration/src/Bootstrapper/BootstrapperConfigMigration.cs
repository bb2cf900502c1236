/*
 * Registers the migration's blacklist provider, file facade and migration implementation with the
 * container, and adds a HIPAA configuration model under its writer role.
 */
using ConfigMigration.Contracts;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Sidexis.Business.Common.Configuration.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;

namespace ConfigMigration.Bootstrapper
{
    public class BootstrapperConfigMigration : OwsBootstrapperConfigurationBase
    {
        #region Public methods

        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Register<IBlacklistProvider, BlacklistProvider>();
            container.Register<IFileFacade, FileFacade>();
            container.Register<IConfigMigration, ConfigMigration>();

            // The fluent API is used here so the model can be marked Singleton, which should let
            // every resolution of the writer role share one instance.
            container.Fluent(c => c
                .RegisterType<HipaaConfigurationModel>()
                .SetRole<IHipaaConfigurationWriter>()
                .Singleton());
        }

        #endregion Public methods
    }
}
