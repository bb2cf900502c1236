using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// Owns the connection to the notification system and the registry of notification types.
    /// </summary>
    public interface INotificationManager : IDisposable
    {
        Task InitializeAsync(CancellationToken cancellationToken = default);

        void RegisterNotificationType(TypeRegistrationRequest registrationRequest);

        void RegisterNotificationType(Type type);

        bool CanRegisterNotificationType(NotificationContext context, Type notificationType);

        void RegisterMigrator(IMigrator migrator);

        void UnregisterNotificationType(Type type);

        void UnregisterMigrator(IMigrator migrator);

        void ClearRegistrations();

        bool IsNotificationTypeRegistered(NotificationContext context, Type notificationType);

        bool IsNotificationTypeRegistered(Type notificationType);

        IEnumerable<NotificationRegistryItem> GetRegistryItems(Type notificationType);

        IReadOnlyCollection<Type> NotificationTypes { get; }

        ConnectionState ConnectionState { get; }

        string ErrorMessage { get; }

        event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;

        Guid ClientGuid { get; }

        string ClientId { get; }

        void ChangeConnectionStateToError(string errorMessage);
    }
}
