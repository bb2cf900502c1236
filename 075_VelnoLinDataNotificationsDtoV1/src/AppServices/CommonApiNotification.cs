namespace VelnoLin.Data.Notifications.Dto.V1.AppServices
{
    using System;
    using VelnoLin.Services.Notifications.Contract;

    /// <summary>
    /// Possible notification of the common api feature.
    /// </summary>
    [NotificationContextClass(NotificationContext.Default)]
    public class CommonApiNotification : INotification
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommonApiNotification"/> class.
        /// </summary>
        public CommonApiNotification()
        {
            // The stamp is fixed at construction; with the private setter below, only this class
            // can change it afterwards.
            this.CreationTimeStamp = DateTime.Now;
        }

        /// <inheritdoc/>
        public int Version => 1;

        /// <inheritdoc/>
        public DateTime? CreationTimeStamp
        {
            // Payload has no such restriction and stays null until a caller sets it with an
            // already serialized string.
            get;
            private set;
        }

        /// <summary>
        /// A custom payload for this notification. The content can be freely interpreted by the consumer.
        /// The payload must be serialized first.
        /// </summary>
        public string Payload { get; set; }
    }

    /// <summary>
    /// Defines a key value pair used as payload for the common api notification.
    /// </summary>
    public class UserDefinedInformation
    {
        /// <summary>
        /// User defined key.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// User defined value.
        /// </summary>
        public string Value { get; set; }
    }
}
