using System;

namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// A message sent through the notification service.
    /// </summary>
    public interface INotification
    {
        /// <summary>
        /// Version of the notification's data layout.
        /// </summary>
        int Version { get; }

        /// <summary>
        /// When the notification was created, if known.
        /// </summary>
        DateTime? CreationTimeStamp { get; }
    }
}
