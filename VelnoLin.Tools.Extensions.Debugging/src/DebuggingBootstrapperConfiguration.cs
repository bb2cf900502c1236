using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Debugging.Contracts;

namespace VelnoLin.Tools.Extensions.Debugging
{
    /// <summary>
    /// Registers the debug manager for every application: one singleton that resolves as
    /// <see cref="DebugManager"/> and as <see cref="IDebugRegistrar"/>.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data)]
    public class DebuggingBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config
                    .RegisterType<DebugManager>()
                    .SetRole<DebugManager>()
                    .SetRole<IDebugRegistrar>()
                    .Singleton();
            });
        }
    }
}
