/*
 * Gathers disk partition and RAM health on a fixed cycle and publishes it as a notification. Start
 * creates a timer from the configured poll cycle, and each tick runs OnTimer. OnTimer reads
 * partition info for the two share paths, converts the partitions it keeps into notification DTOs,
 * adds the RAM state and publishes the result. Dispose stops the timer. Errors in Start and in
 * each tick are logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using Evvovik.SystemHealth.Common;
using Evvovik.SystemHealth.Configuration;
using Evvovik.SystemHealth.Contracts;
using Evvovik.SystemHealth.Common.Converter;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Data.Notifications.Dto.V1.SystemHealth;
using System.Threading;
using VelnoLin.Tools;

namespace Evvovik.SystemHealth.ServerModule.Model
{
    public class ServerSystemHealthMonitor : IDisposable
    {
        private INotificationSendingManager _notificationSendingManager;
        private ILogger _logger;
        /// <summary>
        /// Stays null until Start runs and is reset to null by Dispose, so Dispose works before
        /// Start or when called twice.
        /// </summary>
        private Timer _timer;
        private string _pDataPath;
        private string _pDataSecPath;
        private SystemHealthConfigurationSection _config;

        public ServerSystemHealthMonitor(ILoggerService loggerService, INotificationSendingManager notificationSendingManager, IMediaShare mediaShare, ISecureMediaShare secureMediaShare)
        {
            _notificationSendingManager = notificationSendingManager;
            _logger = loggerService.GetLogger(typeof(ServerSystemHealthMonitor));
            _pDataPath = mediaShare.UncPath;
            _pDataSecPath = secureMediaShare.UncPath;
            // The configuration is read once here and supplies the disk and RAM thresholds for
            // every tick; Start reads the poll cycle from a fresh call.
            _config = SystemHealthConfigurationSection.GetSystemHealthConfiguration();
        }

        #region IDisposable Members
        public void Dispose()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }
        #endregion

        public void Start()
        {
            try
            {
                int timeout = SystemHealthConfigurationSection.GetSystemHealthConfiguration().SystemHealthMonitor.Pollcycle.TimeoutInMinutes;

                _logger.Info(String.Format("run system health monitor every {0} minutes.", timeout));
                // Due time and period are the same, so the first check runs one full cycle after
                // Start; for example, a timeout of 15 gives ticks at 15, 30, 45 minutes.
                _timer = new Timer(new TimerCallback(OnTimer), null, TimeSpan.FromMinutes(timeout), TimeSpan.FromMinutes(timeout));

            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        private void OnTimer(object state)
        {
            try
            {
                SystemHealthNotification systemHealthNotification = new SystemHealthNotification();

                systemHealthNotification.Partitions = new List<VelnoLin.Data.Notifications.Dto.V1.SystemHealth.PartitionInfo>();
                foreach (Evvovik.SystemHealth.Contracts.PartitionInfo partitionInfo in SystemInformationHelper.GetPartitionInfo(_pDataPath, _pDataSecPath, _config.SystemInformation.DiskUtilization))
                {
                    VelnoLin.Data.Notifications.Dto.V1.SystemHealth.PartitionInfo dtoPartitonInfo = new VelnoLin.Data.Notifications.Dto.V1.SystemHealth.PartitionInfo();
                    dtoPartitonInfo.State = Evvovik.SystemHealth.Common.Converter.RestToNotificationConverter.ConvertToNotification(partitionInfo.FreeDiskSpaceHealthState);
                    dtoPartitonInfo.Drive = partitionInfo.Drive;
                    // Partitions used for none of these three purposes are left out of the
                    // notification even though their state was computed.
                    if (partitionInfo.IsUsedForInstallation || partitionInfo.IsUsedForPData || partitionInfo.IsUsedForSPData)
                    {
                        systemHealthNotification.Partitions.Add(dtoPartitonInfo);
                    }
                }

                // Only the health state in Item2 is sent; the utilization figure in Item1 is not
                // used.
                ValueTuple<double, EnumSystemHealthState> ramUtilization = SystemInformationHelper.GetRamUtilization(_config.SystemInformation.RamUtilization);
                systemHealthNotification.RamState = Evvovik.SystemHealth.Common.Converter.RestToNotificationConverter.ConvertToNotification(ramUtilization.Item2);

                _notificationSendingManager.PublishNotification(new PublishInfoNotificationRequest(systemHealthNotification));
            }
            catch (Exception ex)
            {
                // Catching here keeps an exception from escaping the thread-pool callback, which
                // would end the process, and the timer goes on to the next tick.
                _logger.Error(ex);
            }
        }

    }
}
