namespace VelnoLin.Data.Notifications.Dto.V1.Finding
{
    using System;
    using VelnoLin.Services.Notifications.Contract;

    /// <summary>
    /// Used to generate notifications for any anatomic region classification of a media file.
    /// </summary>
    [NotificationContextClass(NotificationContext.ClientDispatch)]
    public class AnatomicRegionsChangedNotification : INotification
    {
        /// <summary>
        /// The media guid for which the notification containing the available anatomic regions is classified.
        /// </summary>
        public Guid MediaGuid { get; set; }

        /// <summary>
        /// Gets or sets a comma separated list of anatomic regions. This field is optional and only filled when the anatomic regions information is set.
        /// </summary>
        public string AnatomicRegions { get; set; }

        /// <inheritdoc/>
        public int Version => 1;

        /// <inheritdoc/>
        public DateTime? CreationTimeStamp { get; set; } = DateTime.Now;
    }
}
