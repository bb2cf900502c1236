namespace VelnoLin.Services.NotificationService.Contracts
{
    using System;

    /// <summary>
    /// Bridges notifications in both directions between the legacy system and S4, passing each one
    /// as a string.
    /// </summary>
    public interface INotificationForwarder
    {
        /// <summary>
        /// Forwards the legacy to s4 notifications.
        /// </summary>
        void ForwardLegacyToS4Notifications(string notification);

        /// <summary>
        /// Forwards the s4 notification to legacy.
        /// </summary>
        /// <param name="notification">The notification.</param>
        void ForwardS4NotificationToLegacy(string notification);

        /// <summary>
        /// Occurs when [legacy notification received].
        /// </summary>
        event Action<string> LegacyNotificationReceived;

        /// <summary>
        /// Occurs when [s4 notification received].
        /// </summary>
        event Action<string> S4NotificationReceived;
    }
}
