using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Services.NotificationService
{
    /// <summary>
    /// Registers the application's notification sender and receiver over the notification managers that
    /// the application's own configurations register; one of each, shared by all their users.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business)]
    public class NotificationServiceBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.RegisterSingletonInstance<INotificationSender, NotificationSender>();
            container.RegisterSingletonInstance<INotificationReceiver, NotificationReceiver>();
        }
    }
}
