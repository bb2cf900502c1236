/*
 * Registers the migration tool's own services in the container passed to ConfigureContainer. The
 * two notification contracts get dummy implementations from the Dummies namespace, and the
 * migration, file access and blacklist contracts are bound to their concrete classes.
 */
using ConfigMigration.Contracts;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Extensions.Container.Contracts;
using ConfigMigration.Bootstrapper.Dummies;

namespace ConfigMigration.Bootstrapper
{
    /// <summary>
    /// Bootstrapper configuration
    /// </summary>
    /// <seealso cref="VelnoLin.Common.Registration.BootstrapperConfigurations.OwsBootstrapperConfigurationBase" />
    public class PrivateBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        /// <summary>
        /// Configures the container.
        /// </summary>
        /// <param name="container">The container.</param>
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.RegisterSingletonInstance<INotificationManager, NotificationManagerDummy>();
            container.RegisterSingletonInstance<INotificationSendingManager, NotificationSendingManagerDummy>();
            // These three use the plain Register call, unlike the two above, so their lifetime
            // follows whatever that call applies by default.
            container.Register<IConfigMigration, ConfigMigration>();
            container.Register<IFileFacade, FileFacade>();
            container.Register<IBlacklistProvider, BlacklistProvider>();
        }
    }
}
