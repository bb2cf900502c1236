using System;
using System.Threading.Tasks;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.Connector.RabbitMq;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace SidexisRestService
{
    /// <summary>
    /// The server's notification services over the message broker (RabbitMQ), as the stations have them: the registry,
    /// the manager and the sending and receiving managers. Their connection is set going at start without holding the
    /// start up; while the broker cannot be reached, the failure is logged.
    /// </summary>
    public class ServerNotificationConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.RegisterSingletonInstance<INotificationRegistry, NotificationRegistry>();
            container.RegisterSingletonInstance<INotificationManager, RabbitMqNotificationManager>();
            container.RegisterSingletonInstance<INotificationSendingManager, RabbitMqNotificationSendingManager>();
            container.RegisterSingletonInstance<INotificationReceivingManager, RabbitMqNotificationReceivingManager>();
        }

        public override void InitializeComponents(IOwsContainer container)
        {
            var logger = container.Resolve<ILoggerService>().GetLogger(GetType());
            var notificationManager = container.Resolve<INotificationManager>();
            var sendingManager = container.Resolve<INotificationSendingManager>();
            var receivingManager = container.Resolve<INotificationReceivingManager>();

            // The sending manager first, then the connection, then the receiving manager.
            sendingManager.Initialize();
            Task.Run(async () =>
            {
                await notificationManager.InitializeAsync().ConfigureAwait(false);
                await receivingManager.InitializeAsync().ConfigureAwait(false);
            }).ContinueWith(t => logger.Error("The notification services could not connect to the message broker.", t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
