using System;
using System.Collections.ObjectModel;

namespace VelnoLin.Services.NotificationService.Contracts
{
    /// <summary>
    /// Client-side subscription to notifications from the hub, routed by message type.
    /// </summary>
    public interface INotificationReceiver
    {
        /// <summary>
        ///     Raised when communication to the notification hub has been established
        /// </summary>
        event Action CommunicationEstablished;

        /// <summary>
        ///     Raised when communication to the notification hub has been lost
        /// </summary>
        event Action CommunicationLost;

        /// <summary>
        /// Disposing the returned handle ends the registration for that callback.
        /// </summary>
        IDisposable RegisterFor<T>(Action<T> callback);
        ReadOnlyCollection<Type> RegisteredMessageTypes { get; }
    }
}
