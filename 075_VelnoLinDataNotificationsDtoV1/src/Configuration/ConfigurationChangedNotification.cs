namespace VelnoLin.Data.Notifications.Dto.V1.Configuration
{
    using System;
    using VelnoLin.Data.Notifications.Dto.V1.NotificationEnums;
    using VelnoLin.Services.Notifications.Contract;

    /// <summary>
    /// Used to tell the consumers about changes to configuration entries of a type identifier.
    /// </summary>
    [NotificationContextClass(NotificationContext.ClientDispatch)]
    public class ConfigurationChangedNotification : INotification
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationChangedNotification"/> class. 
        /// </summary>
        /// <param name="typeIdentifier">The affected type identifier.</param>
        /// <param name="configurationStorageType">The configuration storage type of the affected type identifier.</param>
        /// <param name="sendingClientName">The name of the client that changed the configuration.</param>
        public ConfigurationChangedNotification(
            string typeIdentifier, 
            ConfigurationStorageType configurationStorageType,
            string sendingClientName)
        {
            // No argument is validated: typeIdentifier and sendingClientName may be null or empty
            // and are stored unchanged.
            this.TypeIdentifier = typeIdentifier;
            // The storage type is copied as given; an enum cast from an undefined integer is
            // accepted here as well.
            this.ConfigurationStorageType = configurationStorageType;
            this.SendingClientName = sendingClientName;
            // Uses local time, so stamps from machines in different time zones are not directly
            // comparable; the public setter lets a receiver or serializer replace it.
            this.CreationTimeStamp = DateTime.Now;
        }

        /// <summary>
        /// Gets the affected type identifier.
        /// </summary>
        public string TypeIdentifier { get; set; }

        /// <summary>
        /// Gets the configuration storage type of the affected type identifier.
        /// </summary>
        public ConfigurationStorageType ConfigurationStorageType { get; set; }

        /// <summary>
        /// Gets the name of the client that changed the configuration.
        /// </summary>
        public string SendingClientName { get; set; }

        /// <inheritdoc/>
        public int Version => 1;

        /// <inheritdoc/>
        public DateTime? CreationTimeStamp { get; set; }
    }
}
