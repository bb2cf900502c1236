using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.InternalContracts;
using VelnoLin.Services.Notifications.Configuration;

namespace VelnoLin.Services.Notifications.Standalone
{
    /// <summary>
    /// Handles sending notifications to any source handled 
    /// using the <see cref="StandaloneNotificationReceivingManager"/> class.
    /// </summary>
    /// <remarks>
    /// <seealso cref="StandaloneNotificationReceivingManager">For handling incoming notification messages.</seealso>
    /// </remarks>
    public class StandaloneNotificationSendingManager : NotificationSendingManager
    {
        /// <summary>
        /// Connector service class.
        /// </summary>
        private ISendingConnector _connector;

        /// <summary>
        /// Constructs an instance of the <see cref="StandaloneNotificationSendingManager"/>.
        /// </summary>
        /// <param name="notificationManager">The application's notification manager.</param>
        /// <param name="connector">The notification sending connector.</param>
        public StandaloneNotificationSendingManager(StandaloneNotificationManager notificationManager, StandaloneConnector connector) : base(notificationManager)
        {
            // Stored as ISendingConnector, which limits this class to the sending side of the
            // shared StandaloneConnector.
            _connector = connector;
        }

        /// <inheritdoc/>
        protected override ISendingConnector GetConnector()
        {
            // Hands back the connector passed in at construction, so publishing goes straight into
            // that connector's in-process subscription list.
            return _connector;
        }
    }
}
