using System;

namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// Declares the notification context a notification class is sent in.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public class NotificationContextClassAttribute : Attribute
    {
        public NotificationContextClassAttribute(NotificationContext context)
        {
            Context = context;
        }

        public NotificationContext Context { get; }
    }

    /// <summary>
    /// Declares one category a notification class may be sent with; a class may carry several.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true, Inherited = false)]
    public class NotificationCategoryAttribute : Attribute
    {
        public NotificationCategoryAttribute(string category)
        {
            Category = category;
        }

        public string Category { get; }
    }
}
