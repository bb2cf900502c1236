using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// Asks the registry to register a notification type under a context with its categories.
    /// </summary>
    public class TypeRegistrationRequest
    {
        public TypeRegistrationRequest(NotificationContext context, Type notificationType, IEnumerable<string> categories)
        {
            if (notificationType == null)
                throw new ArgumentNullException(nameof(notificationType));

            if (!typeof(INotification).IsAssignableFrom(notificationType))
                throw new ArgumentException($"The type {notificationType} does not implement {nameof(INotification)}.", nameof(notificationType));

            Context = context;
            NotificationType = notificationType;
            Categories = (categories ?? Enumerable.Empty<string>()).Distinct().ToList().AsReadOnly();
        }

        public NotificationContext Context { get; }

        public Type NotificationType { get; }

        public IReadOnlyCollection<string> Categories { get; }

        /// <summary>
        /// Builds the request from the type's <see cref="NotificationContextClassAttribute"/> and
        /// <see cref="NotificationCategoryAttribute"/>s. A type without the context attribute throws.
        /// </summary>
        public static explicit operator TypeRegistrationRequest(Type notificationType)
        {
            if (notificationType == null)
                throw new ArgumentNullException(nameof(notificationType));

            var contextAttribute = notificationType.GetCustomAttribute<NotificationContextClassAttribute>();
            if (contextAttribute == null)
                throw new InvalidOperationException(
                    $"The class {notificationType} does not provide a {typeof(NotificationContextClassAttribute)} attribute.");

            switch (contextAttribute.Context)
            {
                case NotificationContext.Crud:
                    return new CrudTypeRegistrationRequest(notificationType);
                case NotificationContext.Locks:
                    return new LocksTypeRegistrationRequest(notificationType);
                default:
                    return new CategoryTypeRegistrationRequest(
                        contextAttribute.Context,
                        notificationType,
                        notificationType.GetCustomAttributes<NotificationCategoryAttribute>().Select(a => a.Category));
            }
        }
    }

    /// <summary>
    /// Registration in the CRUD context; the categories are the <see cref="CrudCategory"/> names.
    /// </summary>
    public class CrudTypeRegistrationRequest : TypeRegistrationRequest
    {
        public CrudTypeRegistrationRequest(Type notificationType)
            : base(NotificationContext.Crud, notificationType, Enum.GetNames(typeof(CrudCategory)))
        {
        }
    }

    /// <summary>
    /// Registration in the locks context, which has no categories.
    /// </summary>
    public class LocksTypeRegistrationRequest : TypeRegistrationRequest
    {
        public LocksTypeRegistrationRequest(Type notificationType)
            : base(NotificationContext.Locks, notificationType, Enumerable.Empty<string>())
        {
        }
    }

    /// <summary>
    /// Registration with categories of the caller's choice.
    /// </summary>
    public class CategoryTypeRegistrationRequest : TypeRegistrationRequest
    {
        public CategoryTypeRegistrationRequest(NotificationContext context, Type notificationType, IEnumerable<string> categories)
            : base(context, notificationType, categories)
        {
        }
    }
}
