using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.InternalContracts;

namespace VelnoLin.Services.Notifications.Standalone
{
    /// <summary>
    /// Handles notifications coming from any source sent using 
    /// the <see cref="StandaloneNotificationSendingManager"/> class.
    /// </summary>
    /// <remarks>
    /// <seealso cref="StandaloneNotificationManager">For bidirectional communication</seealso>
    /// </remarks>
    public class StandaloneNotificationReceivingManager : NotificationReceivingManager
    {
        /// <summary>
        /// Connector service class.
        /// </summary>
        private StandaloneConnector _connector;

        /// <summary>
        /// Constructs a new instance of the <see cref="StandaloneNotificationReceivingManager"/>.
        /// </summary>
        /// <param name="loggerService">The application's logger.</param>
        /// <param name="notificationManager">The application's notification manager.</param>
        /// <param name="connector">The notification forwarder connector.</param>
        public StandaloneNotificationReceivingManager(ILoggerService loggerService, StandaloneNotificationManager notificationManager, StandaloneConnector connector) : base(loggerService, notificationManager)
        {
            // This should be the same StandaloneConnector instance that the sending manager
            // publishes through, since notifications only reach subscriptions held in that
            // instance's list.
            _connector = connector;
        }

        /// <summary>
        /// The client ID of the <see cref="StandaloneNotificationReceivingManager"/> object. This is always "Cli_Standalone".
        /// </summary>
        public override string ClientId => "Cli_Standalone";

        /// <inheritdoc/>
        protected override IReceivingConnector CreateForwarder()
        {
            // The same connector object serves as the receiving side, so no separate forwarder is
            // created.
            return _connector;
        }
    }
}
