using VelnoLin.Services.Notifications.InternalContracts;

namespace VelnoLin.Services.Notifications.Connector.RabbitMq;

/// <summary>Performs the set up for a client to view a RabbitMq server.</summary>
public partial class RabbitMqNotificationManager : NotificationManager
{
    protected override IConnector GetConnector() => _connector;

    /// <summary>
    /// Exposed internally so the sending manager can build its connector on this same broker
    /// connection.
    /// </summary>
    internal RabbitMqConnector Connector => _connector;
}
