using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Tools.Commands.Registration
{
    /// <summary>
    /// Registers the application's one command manager, which keeps the commands of all contexts (workspaces,
    /// views) for the models and modules that register and look up commands.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business)]
    public class CommandsBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.RegisterSingletonInstance<IOwsCommandManager, OwsCommandManager>();
        }
    }
}
