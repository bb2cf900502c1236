using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// Untyped view of a subscription request.
    /// </summary>
    public abstract class NotificationSubscriptionRequest
    {
        protected NotificationSubscriptionRequest(NotificationContext context, Type notificationType, bool subscribeForAllCategories, Guid? patientGuid)
        {
            Context = context;
            NotificationType = notificationType;
            SubscribeForAllCategories = subscribeForAllCategories;
            PatientGuid = patientGuid;
        }

        public NotificationContext Context { get; }

        public Type NotificationType { get; }

        public bool SubscribeForAllCategories { get; }

        /// <summary>
        /// Null subscribes for every patient.
        /// </summary>
        public Guid? PatientGuid { get; }

        /// <summary>
        /// The requested categories as strings.
        /// </summary>
        public abstract List<string> GetCategories();
    }

    /// <summary>
    /// Subscribes a callback to notifications of <typeparamref name="TDto"/> sent with the given
    /// categories, or with any category when <see cref="NotificationSubscriptionRequest.SubscribeForAllCategories"/> is set.
    /// </summary>
    public class NotificationSubscriptionRequest<TDto, TCategory> : NotificationSubscriptionRequest
        where TDto : class, INotification
    {
        public NotificationSubscriptionRequest(
            NotificationContext context,
            IEnumerable<TCategory> categories,
            bool subscribeForAllCategories,
            Guid? patientGuid,
            EventHandler<NotificationEventArgs<TDto, TCategory>> callbackAction)
            : base(context, typeof(TDto), subscribeForAllCategories, patientGuid)
        {
            CallbackAction = callbackAction ?? throw new ArgumentNullException(nameof(callbackAction));
            Categories = (categories ?? Enumerable.Empty<TCategory>()).ToList().AsReadOnly();
        }

        public IEnumerable<TCategory> Categories { get; }

        public EventHandler<NotificationEventArgs<TDto, TCategory>> CallbackAction { get; }

        public override List<string> GetCategories() => Categories.Select(c => c.ToString()).ToList();
    }

    /// <summary>
    /// CRUD subscription for the given categories (all when none are given).
    /// </summary>
    public class CrudNotificationSubscriptionRequest<TDto> : NotificationSubscriptionRequest<TDto, CrudCategory>
        where TDto : class, INotification
    {
        public CrudNotificationSubscriptionRequest(EventHandler<NotificationEventArgs<TDto, CrudCategory>> callbackAction, Guid? patientGuid = null, params CrudCategory[] categories)
            : base(NotificationContext.Crud, categories, categories == null || categories.Length == 0, patientGuid, callbackAction)
        {
        }
    }

    /// <summary>
    /// Subscription for all categories of a notification type in the given context.
    /// </summary>
    public class CategoryNotificationSubscriptionRequest<TDto> : NotificationSubscriptionRequest<TDto, string>
        where TDto : class, INotification
    {
        public CategoryNotificationSubscriptionRequest(NotificationContext context, EventHandler<NotificationEventArgs<TDto, string>> callbackAction, Guid? patientGuid = null)
            : base(context, Enumerable.Empty<string>(), true, patientGuid, callbackAction)
        {
        }

        public CategoryNotificationSubscriptionRequest(NotificationContext context, IEnumerable<string> categories, EventHandler<NotificationEventArgs<TDto, string>> callbackAction, Guid? patientGuid = null)
            : base(context, categories, false, patientGuid, callbackAction)
        {
        }
    }

    /// <summary>
    /// Subscription in the reliable context, for every category and patient.
    /// </summary>
    public class ReliableNotificationSubscriptionRequest<TDto> : NotificationSubscriptionRequest<TDto, string>
        where TDto : class, INotification
    {
        public ReliableNotificationSubscriptionRequest(EventHandler<NotificationEventArgs<TDto, string>> callbackAction)
            : base(NotificationContext.Reliable, Enumerable.Empty<string>(), true, null, callbackAction)
        {
        }
    }

    /// <summary>
    /// Subscription in the use case context, for every category.
    /// </summary>
    public class UseCaseNotificationSubscriptionRequest<TDto> : NotificationSubscriptionRequest<TDto, string>
        where TDto : class, INotification
    {
        public UseCaseNotificationSubscriptionRequest(EventHandler<NotificationEventArgs<TDto, string>> callbackAction, Guid? patientGuid = null)
            : base(NotificationContext.UseCase, Enumerable.Empty<string>(), true, patientGuid, callbackAction)
        {
        }
    }

    /// <summary>
    /// Subscription in the locks context for one patient, or all patients when null.
    /// </summary>
    public class LockNotificationSubscriptionRequest<TDto> : NotificationSubscriptionRequest<TDto, string>
        where TDto : class, INotification
    {
        public LockNotificationSubscriptionRequest(EventHandler<NotificationEventArgs<TDto, string>> callbackAction, Guid? patientGuid)
            : base(NotificationContext.Locks, Enumerable.Empty<string>(), true, patientGuid, callbackAction)
        {
        }
    }
}
