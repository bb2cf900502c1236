/*
 * Starts the update executable as a detached process and decides from the ini configuration
 * whether a silent update check should run for a given trigger. The ini is read from the same
 * directory that holds the executable, and it is read again on every trigger query. Argument
 * strings come from XgNetDeployParameterProvider.
 */
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.Processes;
using System;
using System.Diagnostics;
using System.IO;

namespace XgNetDeployProvider
{
    public class XgNetDeployProvider
    {
        private const string XG_NET_DEPLOY_EXE_NAME = "XGNetDeploy.exe";
        /// <summary>
        /// Directory holding both XGNetDeploy.exe and XGNetDeploy.ini.
        /// </summary>
        private readonly string _xgNetDeployPath;

        public XgNetDeployProvider(string xgNetDeployPath) {
            _xgNetDeployPath = xgNetDeployPath;
        }

        public Process StartXgNetDeploySilentNonBlocking(string param) {
            var executablePath = Path.Combine(_xgNetDeployPath, XG_NET_DEPLOY_EXE_NAME);
            // The process is started without waiting, and failure is reported through errorMessage
            // rather than by an exception at this point.
            var clientUpdateProcess = ProcessHandler.StartProcessAndForget(executablePath, param, out var errorMessage);

            if (!string.IsNullOrEmpty(errorMessage)) {
                // Turns a reported start failure into an exception that carries the executable
                // path.
                ExceptionHelper.ThrowExceptionIfNotNullOrWhitespace<Exception>(errorMessage,
                    () => new Exception($"Cannot start the Client Update '{executablePath}'. {errorMessage}"));
            }

            return clientUpdateProcess;
        }

        public Process AcquireNonBlockingSilentUpdate(string targetName) {
            var clientUpdateParam = XgNetDeployParameterProvider.GetSilentImmediateAutoUpdateParamForTarget(targetName);

            return StartXgNetDeploySilentNonBlocking(clientUpdateParam);
        }

        public void AcquireNonBlockingSilentUpdateCheck() {
            var clientUpdateCheckParam = XgNetDeployParameterProvider.GetSilentUpdateCheckParam();

            // The returned process is discarded, so callers cannot observe or wait for the check.
            StartXgNetDeploySilentNonBlocking(clientUpdateCheckParam);
        }

        /// <summary>
        /// Returns true only when a check was started, meaning the mode is
        /// NotifyWhenUpdatesAreAvailable and the trigger is OnSidexisStart.
        /// </summary>
        public bool AcquireNonBlockingSilentUpdateCheckIfSidexisStartTriggerConfigured(){
            if (IsSilentUpdateCheckRequiredFor(XgNetDeployStartTrigger.OnSidexisStart)) {
                AcquireNonBlockingSilentUpdateCheck();

                return true;
            }

            return false;
        }

        public bool AcquireNonBlockingSilentUpdateCheckIfSidexisEndTriggerConfigured() {
            if (IsSilentUpdateCheckRequiredFor(XgNetDeployStartTrigger.OnSidexisEnd)) {
                AcquireNonBlockingSilentUpdateCheck();

                return true;
            }

            return false;
        }

        public bool IsSilentUpdateCheckRequiredFor(XgNetDeployStartTrigger startTrigger) {
            // The config is not cached, so edits to the ini take effect on the next call.
            var xgNetDeployConfig = XgNetDeployConfigProvider.ProvideXgNetDeployConfig(_xgNetDeployPath);
            var startMode = xgNetDeployConfig.StartMode;
            var iniTrigger = xgNetDeployConfig.StartTrigger;

            // When the mode is NoAutomaticUpdates the result is false for every trigger.
            return startMode == XgNetDeployStartMode.NotifyWhenUpdatesAreAvailable && iniTrigger == startTrigger;
        }
    }
}
