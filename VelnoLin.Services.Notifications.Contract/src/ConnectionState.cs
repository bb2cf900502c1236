using System;

namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// State of the connection to the notification system. Open is another name for Connected.
    /// </summary>
    public enum ConnectionState
    {
        Disconnected = 0,
        Connecting,
        Connected,
        Open = Connected,
        Disconnecting,
        Error,
    }

    /// <summary>
    /// Raised when a connector's connection state changes.
    /// </summary>
    public class ConnectionStateChangedEventArgs : EventArgs
    {
        public ConnectionStateChangedEventArgs(ConnectionState connectionState)
            : this(connectionState, string.Empty)
        {
        }

        public ConnectionStateChangedEventArgs(ConnectionState connectionState, string errorMessage)
        {
            ConnectionState = connectionState;
            ErrorMessage = errorMessage;
        }

        public ConnectionState ConnectionState { get; }

        public string ErrorMessage { get; }
    }
}
