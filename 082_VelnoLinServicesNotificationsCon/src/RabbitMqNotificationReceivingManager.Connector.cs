using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Services.Notifications.Connector.RabbitMq;

public partial class RabbitMqNotificationReceivingManager
{
    /// <summary>
    /// Subscribes on the connection of the notification manager.
    /// </summary>
    private readonly RabbitMqReceivingConnector _connector;

    /// <summary>
    /// The last connection state seen, so that a repeated state is not acted on twice.
    /// </summary>
    private ConnectionState _connectionState;

    public RabbitMqNotificationReceivingManager(ILoggerService loggerService, RabbitMqNotificationManager notificationManager)
        : base(loggerService, notificationManager)
    {
        _connector = new RabbitMqReceivingConnector(loggerService, notificationManager.Connector);
    }
}
