using VelnoLin.Business.Model.Contracts.Events;
using NotificationConnectionState = VelnoLin.Services.Notifications.Contract.ConnectionState;
using NotificationConnectionStateChangedEventArgs = VelnoLin.Services.Notifications.Contract.ConnectionStateChangedEventArgs;

namespace VelnoLin.Business.Model.Events
{
    /// <summary>
    /// Turns the notification service's connection states into the model's, for <see cref="ConnectionStateChangedEvent"/>.
    /// </summary>
    public static class EventConversions
    {
        /// <summary>
        /// The model's state for a notification connection state: a connection being closed counts as disconnected.
        /// </summary>
        public static ConnectionState Convert(NotificationConnectionState connectionState)
        {
            switch (connectionState)
            {
                case NotificationConnectionState.Connecting:
                    return ConnectionState.Connecting;
                case NotificationConnectionState.Connected:
                    return ConnectionState.Connected;
                case NotificationConnectionState.Error:
                    return ConnectionState.Error;
                default:
                    return ConnectionState.Disconnected;
            }
        }

        /// <summary>
        /// The payload of <see cref="ConnectionStateChangedEvent"/> for a state change of the notification connection.
        /// </summary>
        public static ConnectionStateChangedEventArgument Convert(NotificationConnectionStateChangedEventArgs args)
        {
            return new ConnectionStateChangedEventArgument(ConnectionType.Notifications, Convert(args.ConnectionState));
        }
    }
}
