using VelnoLin.Services.Notifications.InternalContracts;

namespace VelnoLin.Services.Notifications.Connector.RabbitMq;

public partial class RabbitMqNotificationSendingManager
{
    /// <summary>
    /// Publishes on the connection of the notification manager.
    /// </summary>
    private ISendingConnector _connector;
}
