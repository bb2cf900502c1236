using System;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.Model.Contracts.Events
{
    /// <summary>
    /// The state of a connection to a server or service.
    /// </summary>
    public enum ConnectionState
    {
        NotConnected,
        Connecting,
        Connected,
        Reconnecting,
        Disconnected,
        Error
    }

    /// <summary>
    /// The kind of connection whose state changed.
    /// </summary>
    public enum ConnectionType
    {
        Server,
        NotificationService,
        Notifications = NotificationService,
        S4
    }

    /// <summary>
    /// Says which connection changed to which state.
    /// </summary>
    public class ConnectionStateChangedEventArgument : EventArgs
    {
        public ConnectionStateChangedEventArgument(ConnectionType connectionType, ConnectionState connectionState)
        {
            ConnectionType = connectionType;
            ConnectionState = connectionState;
        }

        /// <summary>
        /// With a text saying more about the change (empty when there is nothing to say).
        /// </summary>
        public ConnectionStateChangedEventArgument(ConnectionType connectionType, ConnectionState connectionState, string message)
            : this(connectionType, connectionState)
        {
            Message = message;
        }

        /// <summary>
        /// More about the change; null when the argument was built without it.
        /// </summary>
        public string Message { get; }

        public ConnectionType ConnectionType { get; }

        public ConnectionState ConnectionState { get; }

        /// <summary>
        /// Same as <see cref="ConnectionType"/>.
        /// </summary>
        public ConnectionType Type => ConnectionType;

        /// <summary>
        /// Same as <see cref="ConnectionState"/>.
        /// </summary>
        public ConnectionState State => ConnectionState;
    }

    /// <summary>
    /// Published when the state of a connection changes.
    /// </summary>
    public class ConnectionStateChangedEvent : OwsCompositePresentationEvent<ConnectionStateChangedEventArgument>
    {
    }
}
