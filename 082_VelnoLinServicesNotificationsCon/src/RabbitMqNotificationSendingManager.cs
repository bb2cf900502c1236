/*
 * Sets up publishing over RabbitMq by building a sending connector on the notification manager's
 * connector and handing it to the base sending manager.
 */
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.InternalContracts;

namespace VelnoLin.Services.Notifications.Connector.RabbitMq;

/// <summary>Performs the set up for a client to be a Publisher.</summary>
public partial class RabbitMqNotificationSendingManager : NotificationSendingManager
{
    public RabbitMqNotificationSendingManager(ILoggerService loggerService, RabbitMqNotificationManager notificationManager)
        : base(notificationManager)
    {
        // The base constructor runs first, and sending then goes through the connector exposed by
        // the manager.
        _connector = new RabbitMqSendingConnector(loggerService, notificationManager.Connector);
    }

    protected override ISendingConnector GetConnector() => _connector;
}
