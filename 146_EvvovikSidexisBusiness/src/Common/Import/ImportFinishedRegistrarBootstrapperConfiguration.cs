using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Evvovik.Sidexis.Business.Common.Import
{
    /// <summary>
    /// Registers the one import notification handler of the application as the registrar for finished
    /// imports: it follows the import finished notifications from its construction on and calls the
    /// callbacks registered with it.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business)]
    public class ImportFinishedRegistrarBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.RegisterSingletonInstance<IImportFinishedRegistrar, ImportNotificationHandler>();
        }
    }
}
