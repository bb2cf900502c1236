/*
 * Registers the core options-manager services in an IOwsContainer and then resolves the debug
 * manager. ConfigureContainer must run before InitializeComponents, because the latter resolves
 * DebugManager, which only the former registers. Every registration here is a singleton, so each
 * role resolves to one shared instance.
 */
using System;
using VelnoLin.Fundamentals.CachingBehavior;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Debugging;
using VelnoLin.Tools.Extensions.Debugging.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Business.Model.Configuration;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.SiteManagement;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Business.UserManagement;
using VelnoLin.Business.UserManagement.Contracts;

namespace VelnoLin.Common.Registration.BootstrapperConfigurations
{
    /// <summary>
    /// Bootstrapper configuration for the basic usage of the OptionsManager 3G
    /// </summary>
    public sealed class BootstrapperOptionsManagerEssentialConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            // Registering the container as itself lets components resolved from it ask for
            // IOwsContainer as a dependency.
            container.RegisterSingletonInstance<IOwsContainer>(container);

            // Setup caching helpers
            container.RegisterSingletonInstance<ICachingHelper<IVersionableConfiguration>, CachingHelper<IVersionableConfiguration>>();
            container.RegisterSingletonInstance<ICachingHelper<Array>, CachingHelper<Array>>();

            // Setup configuration managers and anything else OptionsManager
            container.RegisterSingletonInstance<IOwsCategorizedConfiguration, OwsCategorizedConfiguration>();

            // Setup the event manager
            container.RegisterSingletonInstance<IOwsEventAggregator, OwsEventAggregator>();

            container.RegisterSingletonInstance<ISiteManager, SiteManager>();
            container.RegisterSingletonInstance<IUserManager, UserManager>();

            // DebugManager is registered once as a singleton under three roles: DebugManager,
            // IDebugRegistrar and IDebugObjectContext. All three roles therefore resolve to the
            // same instance and share its state.
            container.Fluent(config =>
            {
                config
                    .RegisterType<DebugManager>()
                    .SetRole<DebugManager>()
                    .SetRole<IDebugRegistrar>()
                    .SetRole<IDebugObjectContext>()
                    .Singleton();
            });
        }

        public override void InitializeComponents(IOwsContainer container)
        {
            // The result is discarded. Resolving here forces the singleton to be created during
            // initialization instead of on first request.
            container.Resolve<DebugManager>();
        }
    }
}
