using VelnoLin.Services.Notifications.Configuration;
using VelnoLin.Services.Notifications.Contract;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Services.Notifications.InternalContracts
{
    /// <summary>
    /// Subscriptions return an IDisposable; disposing it is expected to end that subscription,
    /// separately from disposing the connector.
    /// </summary>
    public interface IReceivingConnector : IDisposable
    {
        /// <summary/>
        string ClientId { get; }

        /// <summary/>
        string ServerAddressId { get; }

        /// <summary>
        /// method to create binder appropriate for SubscribeNotifications call
        /// </summary>
        /// <remarks>must be called after the connection is established</remarks>
        /// <remarks>the binder information is used to globally subscribe for notifications</remarks>
        void CreateBinders();

        /// <summary>
        /// establish the connection to the message hub service
        /// </summary>
        Task ConnectAsync(CancellationToken cancellationToken);

        /// <summary/>
        Task<IDisposable> SubscribeForNotificationsAsync(
            NotificationContext context,
            Type subscriptionType,
            string category,
            Guid? patientGuid,
            Action<string, INotification, Guid?, NotificationScopeSelection?, string> callback,
            CancellationToken cancellationToken
        );

        /// <summary/>
        Task<IDisposable> SubscribeForNotificationsAsync(
            NotificationContext context,
            Type subscriptionType,
            Guid? patientGuid,
            Action<string, INotification, Guid?, NotificationScopeSelection?, string> callback,
            CancellationToken cancellationToken
        );

        /// <summary/>
        IDisposable SubscribeForNotifications(
            NotificationContext context,
            Type subscriptionType,
            string category,
            Guid? patientGuid,
            Action<string, INotification, Guid?, NotificationScopeSelection?, string> callback
        );

        /// <summary/>
        IDisposable SubscribeForNotifications(
            NotificationContext context,
            Type subscriptionType,
            Guid? patientGuid,
            Action<string, INotification, Guid?, NotificationScopeSelection?, string> callback
        );
    }
}
