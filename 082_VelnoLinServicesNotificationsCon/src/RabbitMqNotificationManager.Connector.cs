using VelnoLin.Fundamentals.Logging.Contracts;

namespace VelnoLin.Services.Notifications.Connector.RabbitMq;

public partial class RabbitMqNotificationManager
{
    /// <summary>
    /// The broker connection this manager connects in InitializeAsync; the RabbitMQ sending and
    /// receiving managers work on it.
    /// </summary>
    private RabbitMqConnector _connector;

    public RabbitMqNotificationManager(NotificationRegistry registry, ILoggerService loggerService)
        : base(registry, loggerService)
    {
        _connector = new RabbitMqConnector(loggerService);
    }
}
