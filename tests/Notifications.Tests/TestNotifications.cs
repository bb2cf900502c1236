using System;
using VelnoLin.Services.Notifications.Contract;

namespace Notifications.Tests
{
    /// <summary>
    /// Subscriptions may name only the categories declared here, "Alpha" and "Beta".
    /// </summary>
    [NotificationContextClass(NotificationContext.UseCase)]
    [NotificationCategory("Alpha")]
    [NotificationCategory("Beta")]
    public class StudyChangedNotification : INotification
    {
        public string Text { get; set; }

        public int Version => 1;

        public DateTime? CreationTimeStamp { get; set; } = DateTime.Now;
    }
}
