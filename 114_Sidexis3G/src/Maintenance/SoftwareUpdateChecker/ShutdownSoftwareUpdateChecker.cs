using System;
using System.IO;
using System.Threading;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Sidexis3G.Maintenance.CheckConditions;

namespace Sidexis3G.Maintenance.SoftwareUpdateChecker
{
    /// <summary>
    /// The shutdown counterpart of <see cref="StartupSoftwareUpdateChecker"/>: when the application shuts down, an
    /// update check is started if the update tool's trigger is the end of the application. Like the start-up check it
    /// only logs its outcome and never holds up the shutdown.
    /// </summary>
    public class ShutdownSoftwareUpdateChecker : ISupportShutdown
    {
        private readonly ILogger _logger;
        private readonly XgNetDeployProvider.XgNetDeployProvider _xgNetDeployProvider;
        private int _checked;

        public ShutdownSoftwareUpdateChecker(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(GetType());

            // Same "XG" folder as the start-up check.
            var root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XG");
            _xgNetDeployProvider = new XgNetDeployProvider.XgNetDeployProvider(root);
        }

        /// <inheritdoc />
        public void BeginStopNotificationAndEvents()
        {
            // Only the first shutdown request checks.
            if (Interlocked.Exchange(ref _checked, 1) != 0)
            {
                return;
            }

            var result = MaintenanceConditionManager.CanSkipUpdateCheck();
            if (result.SkipCheck)
            {
                _logger.Info("Skipping silent update check on shutdown due to condition: '" + result.SkipReason + "'");
                return;
            }

            try
            {
                var performed = _xgNetDeployProvider.AcquireNonBlockingSilentUpdateCheckIfSidexisEndTriggerConfigured();
                _logger.Info("Update check on shutdown was " + (performed ? "performed" : "skipped"));
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
        }

        /// <inheritdoc />
        public void EndStopNotificationAndEvents()
        {
        }
    }
}
