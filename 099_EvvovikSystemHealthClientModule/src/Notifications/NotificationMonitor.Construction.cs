using System.Collections.Generic;
using System.Linq;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using Evvovik.SystemHealth.Configuration;

namespace Evvovik.SystemHealth.ClientModule.Notifications
{
    public partial class NotificationMonitor
    {
        /// <summary>
        /// Creates a monitor without configurations; <see cref="Initialize"/> adds them.
        /// </summary>
        public NotificationMonitor(ILoggerService loggerService, INotificationSendingManager notificationSendingManager, INotificationReceivingManager notificationReceivingManager)
        {
            _logger = loggerService.GetLogger(typeof(NotificationMonitor));
            _notificationSendingManager = notificationSendingManager;
            _notificationReceivingManager = notificationReceivingManager;
            _configurations = new List<NotificationMeasurementConfiguration>();
        }

        /// <summary>
        /// The measurement the notification test runs: the first configured one.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">No notification measurement is configured.</exception>
        public NotificationMeasurementConfiguration TestItem =>
            _configurations.FirstOrDefault() ?? throw new System.InvalidOperationException("No notification measurement is configured.");
    }
}
