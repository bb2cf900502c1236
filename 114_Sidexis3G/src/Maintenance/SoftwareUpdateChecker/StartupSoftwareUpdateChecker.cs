/*
 * Runs an update check at startup without blocking the caller or reporting to the user. The
 * constructor gets a logger for this type and a deploy provider rooted at the "XG" folder under
 * the application base directory. The public method first asks the maintenance condition manager
 * whether the check can be skipped. If so, it logs the reason and returns. Otherwise it hands off
 * to the provider, which checks only when its start trigger is configured, and logs whether the
 * check was performed. Exceptions from that provider call are logged and turned into a skipped
 * result.
 */
using System;
using System.IO;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools;
using Sidexis3G.Maintenance.CheckConditions;
using Sidexis3G.Maintenance.ClientUpdateProvider.ClientUpdateDialog;
using Sidexis3G.Maintenance.Configuration;
using XgNetDeployProvider;

namespace Sidexis3G.Maintenance.SoftwareUpdateChecker
{
    public class StartupSoftwareUpdateChecker
    {
        private readonly ILogger _logger; //INITIALIZED BY CONSTRUCTOR
        private readonly XgNetDeployProvider.XgNetDeployProvider _xgNetDeployProvider; //INITIALIZED BY CONSTRUCTOR
        public StartupSoftwareUpdateChecker(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(this.GetType());

            // Same root as the client update provider, so both work on the same deploy folder.
            var root= Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XG");
            _xgNetDeployProvider = new XgNetDeployProvider.XgNetDeployProvider(root);
        }

        /// <summary>
        /// Tries to acquire a non blocking update check.
        /// No Blocking, no result, no error reporting to user
        /// </summary>
        public void AcquireNonBlockingSilentUpdateCheck()
        {
            var result = MaintenanceConditionManager.CanSkipUpdateCheck();
            if (result.SkipCheck)
            {
                _logger.Info("Skipping silent update check due to condition: '" + result.SkipReason + "'");
                return;
            }

            _logger.Info("Acquire update check if XgNetDeploy's update trigger is OnSidexisStart");
            // True is logged as "performed"; false, including a caught exception, is logged as
            // "skipped".
            var outcome = TryAcquireNonBlockingSilentUpdateCheckIfSidexisStartTriggerConfigured() ? "performed" : "skipped";
            _logger.Info("Update check was " + outcome);
        }

        private bool TryAcquireNonBlockingSilentUpdateCheckIfSidexisStartTriggerConfigured()
        {
            try
            {
                return _xgNetDeployProvider.AcquireNonBlockingSilentUpdateCheckIfSidexisStartTriggerConfigured();
            }
            catch(Exception ex)
            {
                // Only the exception message is logged, without the stack trace. Returning false
                // lets the caller report the check as skipped.
                _logger.Error(ex.Message);
                return false;
            }
        }
    }
}
