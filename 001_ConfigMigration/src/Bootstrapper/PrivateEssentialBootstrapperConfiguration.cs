/*
 * Registers the services that the rest of the program resolves from the OWS container: a protobuf
 * type model, caching helpers, categorized configuration, event aggregation, HIPAA configuration,
 * site, media and user management. All the work happens in the single ConfigureContainer override
 * of OwsBootstrapperConfigurationBase, which receives the container and binds each contract to an
 * implementation in sequence. Most bindings use the direct Register or RegisterSingletonInstance
 * calls. Two use the fluent API, where a concrete type is registered once and given one or more
 * interface roles.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.MediaManagement.MediaSession.WorkspaceSelection;
using VelnoLin.Business.PatientManagement.Contracts.Configuration;
using VelnoLin.Business.Model;
using VelnoLin.Business.Model.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.SiteManagement;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Business.UserManagement;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Fundamentals.CachingBehavior;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Data.Serialization.Protobuf;
using HipaaConfigurationGateway = Evvovik.Sidexis.Business.Common.Configuration.PatientManagement.HipaaConfigurationGateway;
using IHipaaConfigurationWriter = Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement.IHipaaConfigurationWriter;

namespace ConfigMigration.Bootstrapper;

public class PrivateEssentialBootstrapperConfiguration : OwsBootstrapperConfigurationBase
{

    public override void ConfigureContainer(IOwsContainer container)
    {
        // Resolving a protobuf-net TypeModel yields OwsTypeModel, so every serializer
        // taken from this container shares that model.
        container.Register<ProtoBuf.Meta.TypeModel, OwsTypeModel>();
        // The container registers itself as a singleton, so types that take IOwsContainer as a
        // dependency receive this same container.
        container.RegisterSingletonInstance<IOwsContainer>(container);
        // Caching helpers are bound per closed generic type, one for IVersionableConfiguration and
        // one for Array; no other type argument gets a mapping here.
        container.Register<ICachingHelper<IVersionableConfiguration>, CachingHelper<IVersionableConfiguration>>();
        container.Register<ICachingHelper<Array>, CachingHelper<Array>>();
        container.RegisterSingletonInstance<IOwsCategorizedConfiguration, OwsCategorizedConfiguration>();
        container.RegisterSingletonInstance<IOwsEventAggregator, OwsEventAggregator>();
        container.Fluent(cfg =>
        {
            // Both interfaces are set as roles on the one HipaaConfigurationGateway registration,
            // which is marked Singleton.
            cfg.RegisterType<HipaaConfigurationGateway>()
               .SetRole<IHipaaConfigurationGateway>()
               .SetRole<IHipaaConfigurationWriter>().Singleton();
        });
        container.RegisterSingletonInstance<ISiteManager, SiteManager>();
        container.RegisterSingletonInstance<IMediaShare, MediaShare>();
        // The workspace selection strategy goes through the fluent API, so its concrete type
        // answers for the IOpenThenCatalogMediaWorkspaceSelectionStrategy role as a singleton.
        container.Fluent(containerConfiguration =>
        {
            containerConfiguration
               .RegisterType<OpenThenCatalogMediaWorkspaceSelectionStrategy>()
               .SetRole<IOpenThenCatalogMediaWorkspaceSelectionStrategy>().Singleton();
        });
        container.RegisterSingletonInstance<IUserManager, UserManager>();
    }
}
