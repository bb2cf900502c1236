/*
 * Measures how notifications flow for one measurement type and reports the outcome as a
 * PerformanceInfo. Initialize fills a list of configurations, and each measurement request looks
 * up its configuration by type. It then runs a disposable NotificationMeasurement built from the
 * logger and the sending and receiving managers: first initializing it, then measuring.
 * Cancellation and any other exception during those two steps become a Red result instead of
 * propagating.
 */
using Newtonsoft.Json;
using VelnoLin.Services.Notifications.Contract;
using Evvovik.SystemHealth.Configuration;
using Evvovik.SystemHealth.Contracts;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.SystemHealth.ClientModule.Notifications
{
    public partial class NotificationMonitor
    {
        private VelnoLin.Fundamentals.Logging.Contracts.ILogger _logger;
        private INotificationSendingManager _notificationSendingManager;
        private INotificationReceivingManager _notificationReceivingManager;
        /// <summary>
        /// Searched by measurement type; when two entries share a type, the earlier one wins.
        /// </summary>
        private System.Collections.Generic.List<NotificationMeasurementConfiguration> _configurations;

        public void Initialize(NotificationMeasurementConfigurationCollection configurations)
        {
            // Appends rather than replaces, so entries from an earlier call stay and keep
            // precedence in lookups.
            foreach (NotificationMeasurementConfiguration configuration in configurations)
            {
                _configurations.Add(configuration);
            }
        }

        public async Task<PerformanceInfo> MeasureFlowOfNotificationsAsync(EnumMeasurementType measurementType, CancellationToken cancellationToken)
        {
            NotificationMeasurementConfiguration config = null;

            // Runs outside the try, so an unknown measurement type throws
            // InvalidOperationException to the caller instead of producing a Red result.
            config = GetNotificationMeasurementConfiguration(measurementType);

            using (NotificationMeasurement measurement = new NotificationMeasurement(_logger, _notificationReceivingManager, _notificationSendingManager))
            {
                try
                {
                    // Initialization must finish before measuring; a failure here goes to the same
                    // catch blocks.
                    await measurement.InitializeAsync(cancellationToken).ConfigureAwait(false);
                    return await measurement.MeasureFlowOfNotificationsAsync(config, cancellationToken).ConfigureAwait(false);
                }
                catch (System.OperationCanceledException operationCanceledException)
                {
                    // This catch must come before the general one to report cancellation with the
                    // fixed error text "Canceled".
                    _logger.Error(operationCanceledException);
                    var perfInfo = new PerformanceInfo();
                    perfInfo.Description = NotificationMeasurement.GetDescription(config);
                    perfInfo.Error = "Canceled";
                    perfInfo.ResultState = EnumSystemHealthState.Red;
                    perfInfo.MeasurementType = config.MeasurementType;
                    return perfInfo;
                }
                catch (System.Exception ex)
                {
                    // Any other failure becomes a Red result carrying the exception message.
                    _logger.Error(ex);
                    PerformanceInfo res = new Contracts.PerformanceInfo();
                    res.Description = NotificationMeasurement.GetDescription(config);
                    res.Error = ex.Message;
                    res.ResultState = EnumSystemHealthState.Red;
                    res.MeasurementType = config.MeasurementType;
                    return res;
                }
            }
        }

        public NotificationMeasurementConfiguration GetNotificationMeasurementConfiguration(EnumMeasurementType measurementType)
        {
            NotificationMeasurementConfiguration config = _configurations.FirstOrDefault(item => item.MeasurementType == measurementType);
            if (config == null)
            {
                throw new System.InvalidOperationException(string.Format("Cannot find a configuration for measurement type {0}.", measurementType));
            }
            return config;
        }
    }
}
