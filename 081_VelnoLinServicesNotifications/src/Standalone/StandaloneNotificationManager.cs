using VelnoLin.Services.Notifications.Configuration;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.InternalContracts;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace VelnoLin.Services.Notifications.Standalone
{
    /// <summary>
    /// Uses an internal mechanism to handle incoming and outgoing notifications.
    /// </summary>
    /// <remarks>
    /// This manager class is useful for situations where the application would like to use the service 
    /// for internal purposes, but not send/receive requests via an external service provider (e.g. RabbitMq).
    /// </remarks>
    public class StandaloneNotificationManager : NotificationManager
    {
        /// <summary>
        /// The connector is the one the standalone sending and receiving managers share.
        /// </summary>
        public StandaloneNotificationManager(NotificationRegistry registry, ILoggerService loggerService, StandaloneConnector connector)
            : base(registry, loggerService)
        {
            _connector = connector;
        }

        /// <inheritdoc/>
        protected override IConnector GetConnector()
        {
            // Returns the _connector field inherited from NotificationManager, so this manager
            // adds no connector of its own and relies on the base class to supply one.
            return _connector;
        }
    }
}
