using System;

namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// A notification to publish, with its context, category, patient and addressee. The scope
    /// selection and tracking id are taken from the <see cref="NotificationScope"/> current at
    /// construction when it applies to the notification's type.
    /// </summary>
    public class PublishNotificationRequest
    {
        public PublishNotificationRequest(NotificationContext context, INotification notification, string category = null, Guid? patientGuid = null, string clientId = null)
        {
            Context = context;
            Notification = notification ?? throw new ArgumentNullException(nameof(notification));
            Category = category;
            PatientGuid = patientGuid;
            ClientId = clientId;

            var scope = NotificationScope.Current;
            if (scope != null && scope.AppliesTo(notification.GetType()))
            {
                ScopeSelection = scope.ScopeSelection;
                TrackingId = scope.TrackingId;
            }
        }

        public NotificationContext Context { get; }

        public INotification Notification { get; }

        /// <summary>
        /// Null or empty when the notification is sent without a category.
        /// </summary>
        public string Category { get; }

        public Guid? PatientGuid { get; }

        /// <summary>
        /// The addressed client; null or empty sends to every subscriber.
        /// </summary>
        public string ClientId { get; }

        public Guid? TrackingId { get; set; }

        public NotificationScopeSelection? ScopeSelection { get; set; }
    }

    /// <summary>
    /// Publishes in the CRUD context with a <see cref="CrudCategory"/>.
    /// </summary>
    public class PublishCrudNotificationRequest : PublishNotificationRequest
    {
        public PublishCrudNotificationRequest(INotification notification, CrudCategory category, Guid? patientGuid = null)
            : base(NotificationContext.Crud, notification, category.ToString(), patientGuid)
        {
        }
    }

    /// <summary>
    /// Publishes in the use case context.
    /// </summary>
    public class PublishUseCaseNotificationRequest : PublishNotificationRequest
    {
        public PublishUseCaseNotificationRequest(INotification notification, string category = null, Guid? patientGuid = null)
            : base(NotificationContext.UseCase, notification, category, patientGuid)
        {
        }

        public PublishUseCaseNotificationRequest(INotification notification, Guid? patientGuid)
            : base(NotificationContext.UseCase, notification, null, patientGuid)
        {
        }
    }

    /// <summary>
    /// Publishes in the info context.
    /// </summary>
    public class PublishInfoNotificationRequest : PublishNotificationRequest
    {
        public PublishInfoNotificationRequest(INotification notification, string category = null, Guid? patientGuid = null)
            : base(NotificationContext.Info, notification, category, patientGuid)
        {
        }
    }

    /// <summary>
    /// Publishes in the reliable context, addressed to one client.
    /// </summary>
    public class PublishReliableNotificationRequest : PublishNotificationRequest
    {
        public PublishReliableNotificationRequest(string clientId, INotification notification)
            : base(NotificationContext.Reliable, notification, null, null, clientId)
        {
        }
    }

    /// <summary>
    /// Publishes in the locks context.
    /// </summary>
    public class PublishLocksNotificationRequest : PublishNotificationRequest
    {
        public PublishLocksNotificationRequest(INotification notification, Guid? patientGuid = null)
            : base(NotificationContext.Locks, notification, null, patientGuid)
        {
        }
    }
}
