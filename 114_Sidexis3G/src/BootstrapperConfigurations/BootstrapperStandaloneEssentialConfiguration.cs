/*
 * Binds the notification contracts to their standalone implementations on top of the essential
 * bootstrapper setup, then initializes the lock service under a standalone name. Both overrides
 * call the base step before adding their own work.
 */
using VelnoLin.Services.Notifications;

namespace Sidexis3G.BootstrapperConfigurations
{
    public class BootstrapperStandaloneEssentialConfiguration : BootstrapperEssentialConfiguration
    {
        public BootstrapperStandaloneEssentialConfiguration()
        {
        }

        public override void ConfigureContainer(VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container)
        {
            // The base registrations run first, and the standalone notification bindings below are
            // added after them.
            base.ConfigureContainer(container);

            // register the default INotificationRegistry
            container.RegisterSingletonInstance<VelnoLin.Services.Notifications.Contract.INotificationRegistry, VelnoLin.Services.Notifications.NotificationRegistry>();

            // register the connector
            container.RegisterSingletonInstance<VelnoLin.Services.Notifications.Standalone.StandaloneConnector>();
            // Each contract resolves to one shared standalone instance, so the manager, sending
            // and receiving sides all use the same objects.
            container.RegisterSingletonInstance<VelnoLin.Services.Notifications.Contract.INotificationManager, VelnoLin.Services.Notifications.Standalone.StandaloneNotificationManager>();
            container.RegisterSingletonInstance<VelnoLin.Services.Notifications.Contract.INotificationSendingManager, VelnoLin.Services.Notifications.Standalone.StandaloneNotificationSendingManager>();
            container.RegisterSingletonInstance<VelnoLin.Services.Notifications.Contract.INotificationReceivingManager, VelnoLin.Services.Notifications.Standalone.StandaloneNotificationReceivingManager>();
        }

        /// <inheritdoc/>
        public override void InitializeComponents(VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container)
        {
            base.InitializeComponents(container);

            // This step runs after the base components are initialized, and the resolve needs an
            // ILockService to be registered in the container.
            container.Resolve<VelnoLin.Services.ReadWriteLockService.Contracts.ILockService>().Initialize("Standalone_LockService");
        }
    }
}
