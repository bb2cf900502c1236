using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Contracts.QueryProcessing;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Business.Provisioning.CommandHandlers.Factories;
using Evvovik.Business.Provisioning.Commands.Factories;
using Evvovik.Business.Provisioning.Commands.Progress;
using Evvovik.Business.Provisioning.Commands.Services;
using Evvovik.Business.Provisioning.Contracts;
using Evvovik.Business.Provisioning.Engines;
using Evvovik.Business.Provisioning.Models.Access;
using Evvovik.Business.Provisioning.Models.InfoProviders;
using Evvovik.Business.Provisioning.Queries;
using Evvovik.Business.Provisioning.QueryHandlers;
using Evvovik.Installation.Common.Attributes;
using Model = Evvovik.Business.Provisioning.Model;
using Models = Evvovik.Business.Provisioning.Models;

namespace Evvovik.Business.Provisioning.Registration
{
    /// <summary>
    /// On a station being provisioned (the server or a client): the provisioning engine, which runs an operation's
    /// command chain, with the models the commands are made from (each behind a read/write-locked access
    /// provider), the chain factories of every provisioning type, the command factories, the command service that
    /// runs a command through its handler (each run's failure and duration logged), the factory that creates the
    /// handlers, the query handler the engine's queries reach, and the media share management the media share handlers
    /// take.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Host, RestRole.Client)]
    public class ProvisioningCommandsBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            // Each call resolves ILoggerService from the container. Logger names are
            // "Provisioning." plus the LoggerType, e.g. "Provisioning.Debug".
            ILogger Logger(LoggerType type) => container.Resolve<ILoggerService>().GetLogger("Provisioning." + type);

            // The inner provider holds the model; the outer one adds the read/write lock and logs
            // through the Debug logger.
            IModelAccessProvider<TModel> Access<TModel>(TModel model) where TModel : class =>
                new VerboseReadWriteLockedModelAccessProvider<TModel>(Logger(LoggerType.Debug), new ModelAccessProvider<TModel>(model));

            container.Fluent(config =>
            {
                // Singletons, so each model is created once and shared by the chain factories and
                // the command factories below. A non-singleton registration would give each of
                // them a separate model.
                config.Register(() => Access(new Models.CommonProvisioningModel())).Singleton();
                config.Register(() => Access(new Models.SqlServerProvisioningModel())).Singleton();
                config.Register(() => Access(new Models.RabbitMqProvisioningModel())).Singleton();
                config.Register(() => Access(new Model.MediaShareProvisioningModel())).Singleton();
                config.Register(() => Access(new Model.ServerProvisioningModel())).Singleton();
                config.Register(() => Access(new Model.ClientProvisioningModel())).Singleton();

                config.Register<IDatabaseDescriptorFallbackFactory>(() => new HibernateDatabaseDescriptorFallbackFactory()).Singleton();
                config.Register<IDatabaseDescriptorProtector>(() => new DpapiDatabaseDescriptorProtector()).Singleton();
                config.Register<IMediaShareSetupService>(() => new MediaShareSetupService()).Singleton();

                // The models are resolved inside this lambda, only when the provider is first
                // requested.
                config.Register(() => new ProvisioningCommandPrototypeChainFactoryProvider(new IProvisioningCommandPrototypeChainFactory[]
                {
                    new CommonProvisioningCommandPrototypeChainFactory(),
                    new SqlServerProvisioningCommandPrototypeChainFactory(Logger(LoggerType.Verbose),
                        new SqlServerProvisioningChainFactoryContext(container.Resolve<IModelAccessProvider<Models.SqlServerProvisioningModel>>())),
                    new RabbitMqServerProvisioningCommandPrototypeChainFactory(),
                    new MediaShareProvisioningCommandPrototypeChainFactory(),
                    new ServerProvisioningCommandPrototypeChainFactory(Logger(LoggerType.Debug),
                        new ServerProvisioningChainFactoryContext(container.Resolve<IModelAccessProvider<Model.ServerProvisioningModel>>(),
                            container.Resolve<IModelAccessProvider<Models.CommonProvisioningModel>>())),
                    new ClientProvisioningCommandPrototypeChainFactory(Logger(LoggerType.Default),
                        new ClientProvisioningChainFactoryContext(container.Resolve<IModelAccessProvider<Models.CommonProvisioningModel>>()))
                })).Singleton();

                // The server and client command factories share the one fallback factory instance.
                // Only the server one also takes the protector.
                config.Register(() => new CommandFactory(new IContextualCommandFactory[]
                {
                    new CommonProvisioningCommandFactory(container.Resolve<IModelAccessProvider<Models.CommonProvisioningModel>>()),
                    new SqlServerProvisioningCommandFactory(container.Resolve<IModelAccessProvider<Models.SqlServerProvisioningModel>>()),
                    new RabbitMqProvisioningCommandFactory(container.Resolve<IModelAccessProvider<Models.RabbitMqProvisioningModel>>()),
                    new MediaShareProvisioningCommandFactory(container.Resolve<IModelAccessProvider<Model.MediaShareProvisioningModel>>()),
                    new ServerProvisioningCommandFactory(container.Resolve<IModelAccessProvider<Model.ServerProvisioningModel>>(),
                        container.Resolve<IModelAccessProvider<Model.MediaShareProvisioningModel>>(),
                        container.Resolve<IDatabaseDescriptorFallbackFactory>(), container.Resolve<IDatabaseDescriptorProtector>()),
                    new ClientProvisioningCommandFactory(container.Resolve<IModelAccessProvider<Model.ClientProvisioningModel>>(),
                        container.Resolve<IDatabaseDescriptorFallbackFactory>())
                })).Singleton();

                // Descriptions are built from the types the CommandFactory reports, so resolving
                // this also creates the CommandFactory singleton.
                config.Register(() => new ObservableProvisioningCommandExecutionProgress(
                    new CommandDescriptionFactory(container.Resolve<CommandFactory>().RegisteredCommandTypes))).Singleton();

                // Receives the container itself and the Logger local function, not one logger.
                config.Register<IAsyncCommandHandlerFactory>(() => new ContainerAsyncCommandHandlerFactory(container, Logger)).Singleton();
                // The verbose wrapper is outermost, so its logging covers the whole run through
                // the handler factory.
                config.Register<IAsyncCommandService>(() => new VerboseAsyncCommandService(Logger(LoggerType.Verbose),
                    new AsyncProvisioningCommandService(container.Resolve<IAsyncCommandHandlerFactory>()))).Singleton();

                config.Register<IAsyncQueryHandler<TryGetClientProvisioningJobDescriptorFromServiceQuery, ProvisioningJobDescriptor>>(
                    () => new TryGetClientProvisioningJobDescriptorFromServiceQueryHandler(Logger(LoggerType.SilentImplicitLogger))).Singleton();

                // The engine also receives the container itself, beside the resolved singletons.
                config.Register<IAsyncProvisioningOperationsProvider>(() => new AsyncProvisioningOperationsProvider(
                    container.Resolve<ProvisioningCommandPrototypeChainFactoryProvider>(), container.Resolve<CommandFactory>(),
                    container.Resolve<IAsyncCommandService>(), container.Resolve<ObservableProvisioningCommandExecutionProgress>(), container)).Singleton();
            });
        }
    }
}
