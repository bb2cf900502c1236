using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace VelnoLin.Common.Registration.BootstrapperConfigurations
{
    /// <summary>
    /// The module initialization service of a process without a WPF application (the options manager, the
    /// configuration migration): the modules' phases run, and no resource dictionary is merged into an application.
    /// Replaces the service the bootstrapper adapter registers before the configurations.
    /// </summary>
    public sealed class BootstrapperInitializationServiceConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            var loggerService = container.IsTypeRegistered<ILoggerService>() ? container.Resolve<ILoggerService>() : null;
            container.RegisterSingletonInstance<IModuleInitializationService>(new ModuleInitializationService(loggerService));
        }
    }
}
