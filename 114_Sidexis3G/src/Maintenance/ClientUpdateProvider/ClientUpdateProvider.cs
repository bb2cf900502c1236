/*
 * Asks the user to confirm an update and starts a silent background update. The prompt applies
 * itself after a countdown. Its length is read once from the maintenance settings section, when
 * this class is first used. The update start creates a deploy provider rooted at the "XG" folder
 * under the application base directory. It then requests a non-blocking silent update for a fixed
 * tag.
 */
using System;
using System.IO;
using VelnoLin.Resources.Properties;
using Sidexis3G.Maintenance.Configuration;
using Sidexis3G.Maintenance.ClientUpdateProvider.ClientUpdateDialog;
using XgNetDeployProvider;

namespace Sidexis3G.Maintenance.ClientUpdateProvider
{
    public class ClientUpdateProvider
    {
        /// <summary>
        /// Fixed at type initialization, so later changes to the setting are not seen. A setting of
        /// 10 becomes ten seconds and reaches the dialog again as the integer 10.
        /// </summary>
        private static readonly TimeSpan _autoUpdateCountDownTime = TimeSpan.FromSeconds(ClientMaintenanceSettingsSection.Settings.AutoUpdateCountDownTimeInSeconds);

        public static bool AskUserForUpdateConfirmation(string currentVersion, string targetVersion)
        {
            return AutoApplyDialogViewModel.ShowModalAutoApplyAfterCountdown(
                BasicResources.UpdateDialogTitle,
                string.Format(BasicResources.UpdateDialogMessageUpdateRequired, currentVersion, targetVersion),
                BasicResources.UpdateDialogConfirm,
                BasicResources.UpdateDialogDecline,
                (int)_autoUpdateCountDownTime.TotalSeconds,
                true);
        }

        public static void StartAutoUpdateNonBlocking(string currentVersion, string targetVersion)
        {
            const string tag = "SIDEXIS4";
            // The root is resolved against the application's base directory, not the current
            // working directory.
            var root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XG");
            var xgNetDeployProvider = new XgNetDeployProvider.XgNetDeployProvider(root);
            xgNetDeployProvider.AcquireNonBlockingSilentUpdate(tag);
        }

    }
}
