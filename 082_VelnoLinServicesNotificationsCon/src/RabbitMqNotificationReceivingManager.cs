/*
 * Connects the base receiving flow to a RabbitMq receiving connector and keeps it in step with the
 * shared notification manager's connection state. InitializeAsync runs the base setup first, then
 * caches the manager's current state and subscribes to its changes. The handler reconnects when
 * the state becomes Connected and clears the connection subscriptions when it becomes
 * Disconnected. Dispose unsubscribes first, then disposes the connector only while the cached
 * state is Connected.
 */
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.InternalContracts;

namespace VelnoLin.Services.Notifications.Connector.RabbitMq;

/// <summary>Performs the set up for a client to consume from an RabbitMq server.</summary>
public partial class RabbitMqNotificationReceivingManager : NotificationReceivingManager
{
    public override async Task InitializeAsync(CancellationToken cancellationToken = default)
    {
        await base.InitializeAsync(cancellationToken).ConfigureAwait(false);

        // Seeding the cache lets the handler ignore events that only repeat the current state.
        _connectionState = _notificationManager.ConnectionState;
        _notificationManager.ConnectionStateChanged += NotificationManager_ConnectionStateChanged;
    }

    protected override IReceivingConnector CreateForwarder() => _connector;

    public override void Dispose()
    {
        _notificationManager.ConnectionStateChanged -= NotificationManager_ConnectionStateChanged;

        if (_connectionState == ConnectionState.Connected)
            _connector.Dispose();

        base.Dispose();
    }

    public override string ClientId => _connector.ClientId;

    private async void NotificationManager_ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
    {
        // Repeated events are dropped, so a second Connected after Connected does not trigger
        // another reconnect.
        if (e.ConnectionState == _connectionState)
            return;

        _connectionState = e.ConnectionState;
        if (_connectionState == ConnectionState.Connected)
            await ReconnectAsync(CancellationToken.None).ConfigureAwait(false);
        else if (_connectionState == ConnectionState.Disconnected)
            _subscriptionForwarder.ClearConnectionSubscriptionsLocked();
    }
}
