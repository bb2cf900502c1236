/*
 * Sets up the preview image generator's dependency container and region adapter mappings.
 * ConfigureContainer registers RabbitMQ-based notification services, a factory-built lock manager,
 * the workflow and a dock host adapter as singletons. ConfigureRegionAdapterMappings then resolves
 * adapters from that same container and binds each region host type to one of them.
 */
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Serialization.Protobuf;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.Connector.RabbitMq;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.ReadWriteLockService.Client;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Microsoft.Practices.Prism.Regions;

namespace PreviewImageGenerator;

public class BootstrapperAdditionalConfiguration : OwsBootstrapperConfigurationBase
{
    /// <inheritdoc />
    public override void ConfigureContainer(IOwsContainer container)
    {
        // Framework
        container.RegisterSingletonInstance<INotificationManager, RabbitMqNotificationManager>();
        container.RegisterSingletonInstance<INotificationSendingManager, RabbitMqNotificationSendingManager>();
        container.RegisterSingletonInstance<INotificationReceivingManager, RabbitMqNotificationReceivingManager>();
        container.RegisterSingletonInstance<INotificationRegistry, NotificationRegistry>();

        // The lock manager comes from a factory delegate that resolves its four dependencies from
        // the container inside the delegate, not at registration, so those services need to be
        // resolvable only when the delegate runs; Singleton keeps one shared instance.
        container.Fluent(lockManagerConfiguration => lockManagerConfiguration.Register<ILockManager>(() => LockClientParticipantsFactory.CreateLockManager(container.Resolve<ILockService>(), container.Resolve<ILoggerService>(), container.Resolve<INotificationManager>(), container.Resolve<INotificationReceivingManager>())).SetRole<ILockManager>().Singleton());

        container.RegisterSingletonInstance<Workflow>();

        #region PCL - Register DockHost Adapter Workaround
        container.RegisterSingletonInstance<IDockHostAdapter, DockHostAdapter>();
        #endregion
    }

    /// <inheritdoc />
    public override void ConfigureRegionAdapterMappings(IOwsContainer container, IOwsRegionAdapterMappings mappings)
    {
        // Each host type is bound to an adapter resolved from the container at mapping time,
        // matching the items, content or selector behaviour of that host.
        mappings.RegisterMapping(typeof(OpenServicesPipeNamedPipeIpcServerConsole), container.Resolve<OwsItemsControlRegionAdapter>().ToRegionAdapter());
        mappings.RegisterMapping(typeof(OpenServicesPipeNamedPipeIpcClientConsole), container.Resolve<OwsContentControlRegionAdapter>().ToRegionAdapter());
        mappings.RegisterMapping(typeof(OpenServicesPipeApplication), container.Resolve<OwsSelectorRegionAdapter>().ToRegionAdapter());
        // This resolves the IDockHostAdapter registered in ConfigureContainer, so removing that
        // registration breaks this mapping.
        mappings.RegisterMapping(typeof(ManageOpenServicesConnectionsConsole), container.Resolve<IDockHostAdapter>().ToRegionAdapter());
    }
}
