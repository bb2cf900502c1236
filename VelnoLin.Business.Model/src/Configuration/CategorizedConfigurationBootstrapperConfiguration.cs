using System;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Fundamentals.CachingBehavior;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Business.Model.Configuration
{
    /// <summary>
    /// Registers the station's categorized configuration (<see cref="OwsCategorizedConfiguration"/>), one for the
    /// process, for every role: each process reads and writes the configurations of its station, and the global ones
    /// on the registered secure media share.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business)]
    public class CategorizedConfigurationBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            // Built on first resolve, when the logger service of the application configurations is there.
            container.Fluent(config =>
            {
                config
                    .Register<IOwsCategorizedConfiguration>(() =>
                    {
                        var loggerService = container.Resolve<ILoggerService>();
                        // The secure media share is resolved when a global entry is first used.
                        return new OwsCategorizedConfiguration(new CachingHelper<IVersionableConfiguration>(loggerService), loggerService,
                            () => container.Resolve<ISecureMediaShare>(), OwsCategorizedConfiguration.DefaultRootFolder, Environment.MachineName);
                    })
                    .Singleton();
            });
        }
    }
}
