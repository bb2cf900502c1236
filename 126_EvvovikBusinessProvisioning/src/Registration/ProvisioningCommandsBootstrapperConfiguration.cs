using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Business.Provisioning.CommandHandlers.Factories;
using Evvovik.Business.Provisioning.Commands.Services;

namespace Evvovik.Business.Provisioning.Registration
{
    /// <summary>
    /// On a station being provisioned (the server or a client): the command service that runs a provisioning
    /// command through its handler (each run's failure and duration logged), the factory that creates the handlers,
    /// and the media share management the media share handlers take.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Host, RestRole.Client)]
    public class ProvisioningCommandsBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config.Register<IMediaShareSetupService>(() => new MediaShareSetupService()).Singleton();
                config.Register<IAsyncCommandHandlerFactory>(() => new ContainerAsyncCommandHandlerFactory(container)).Singleton();
                config.Register<IAsyncCommandService>(() => new VerboseAsyncCommandService(
                    container.Resolve<ILoggerService>().GetLogger("Provisioning.Verbose"),
                    new AsyncProvisioningCommandService(container.Resolve<IAsyncCommandHandlerFactory>()))).Singleton();
            });
        }
    }
}
