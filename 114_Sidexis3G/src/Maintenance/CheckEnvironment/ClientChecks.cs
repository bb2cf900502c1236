using VelnoLin.Business.Model;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Processes;
using VelnoLin.Presentation.Provisioning;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools;
using VelnoLin.Tools.Windows;
using Sidexis3G.Maintenance.ClientUpdateProvider;
using Sidexis3G.Maintenance.CompatibilityChecker;
using Evvovik.Sidexis.Business.Common.Contracts;
using System;
using System.Windows;

namespace Sidexis3G.Maintenance.CheckEnvironment
{
    /// <summary>
    /// Prüft die Client-Version im Hinblick auf Client-Server-Kompatibilität und evt. 
    /// vorhandene Updates.
    /// </summary>
    public class VerifyVersionResult : ICheckEnvironmentResult
    {
        #region Private Fields

        private VersionCompatibilityVerificationResult _result;
        private ILogger _logger;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Creates a new instance of class <see cref="VerifyVersionResult"/>
        /// </summary>
        public VerifyVersionResult(VersionCompatibilityVerificationResult res, ILogger logger)
        {
            _result = res;
            _logger = logger;
        }

        #endregion

        #region ICheckEnvironmentResult Members

        /// <summary>
        /// Dient der Dokumentation, ob die Initialisierung fortgeführt werden darf.
        /// </summary>
        public bool CanContinueInitialization
        {
            get
            {
                // This getter writes an Info log line on every read while the client is
                // compatible, so each caller that checks it adds one log entry.
                if (_result.ClientIsCompatible)
                {
                    _logger.Info($"Client is up to date. No update required. ClientVersion='V.{_result.ClientVersion}'");
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Method used to display the check result.
        /// </summary>
        public void Display()
        {
            if (_result.ClientIsCompatible)
                return;

            if (_result.ShouldTerminate)
            {
                CloseSplashScreenIfNotSilent();

                if (!ApplicationMode.IsSilent)
                    System.Windows.MessageBox.Show(BasicResources.AutoUpdateError, ApplicationInfo.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // In silent mode a version mismatch never shows the update prompt; TerminateSidexis
            // then logs this case and ends the process.
            if (_result.CompatibilityMismatch && ApplicationMode.IsSilent)
                return;

            CloseSplashScreenIfNotSilent();

            // nachfragen, ob Update gemacht werden soll
            if (ClientUpdateProvider.ClientUpdateProvider.AskUserForUpdateConfirmation(_result.ClientVersion, _result.ServerVersion))
            {
                // Errors from starting the update are only logged and not rethrown, so Display
                // always returns to its caller.
                try
                {
                    ClientUpdateProvider.ClientUpdateProvider.StartAutoUpdateNonBlocking(_result.ClientVersion, _result.ServerVersion);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
            }
        }

        #endregion ICheckEnvironmentResult Members

        #region ICheckEnvironmentResult Members

        /// <summary>
        /// Beendet Sidexis, falls der Client nicht kompatibel ist.
        /// </summary>
        public void TerminateSidexis()
        {
            // Only a compatible client returns here; every other path ends the process with
            // SidexisInitError.
            if (_result.ClientIsCompatible)
                return;

            // The branch order matches Display: ShouldTerminate is tested before the
            // silent-mismatch case, so its UnlocalizedDescription is what gets logged.
            if (_result.ShouldTerminate)
            {
                _logger.Error(_result.UnlocalizedDescription);
                App.ExitSidexisProcess(ProcessExitCode.SidexisInitError);
            }
            else if (_result.CompatibilityMismatch && ApplicationMode.IsSilent)
            {
                _logger.Error($"Client update is required, but client update is not supported in silent mode. {_result}");
                App.ExitSidexisProcess(ProcessExitCode.SidexisInitError);
            }
            else
            {
                // This branch covers the non-silent cases that are not ShouldTerminate, including
                // a declined update prompt.
                _logger.Error($"Client update is required, but wasn't confirmed by user. {_result}");
                App.ExitSidexisProcess(ProcessExitCode.SidexisInitError);
            }
        }

        #endregion ICheckEnvironmentResult Members

        #region Private Methods

        /// <summary>
        /// Closes the Splash-Screen if Sidexis is not running in Silent mode.
        /// </summary>
        private static void CloseSplashScreenIfNotSilent()
        {
            // No splash screen is touched in silent mode.
            if (!ApplicationMode.IsSilent)
                SplashscreenHelper.CloseSplashScreen();
        }

        #endregion Private Methods
    }

    /// <summary>
    /// Prüft die Server-Umgebung
    /// </summary>
    public class VerifyEnvironmentResult : ICheckEnvironmentResult
    {
        #region Private Fields

        private EnvironmentVerificationResult _result;
        private ILogger _logger;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Creates a new instance of class <see cref="VerifyEnvironmentResult"/>
        /// </summary>
        public VerifyEnvironmentResult(ILogger logger, EnvironmentVerificationResult res)
        {
            _result = res;
            _logger = logger;
        }

        #endregion Constructors

        #region ICheckEnvironmentResult Members

        /// <summary>
        /// Dient der Dokumentation, ob die Initialisierung fortgeführt werden darf.
        /// </summary>
        public bool CanContinueInitialization
        {
            get { return _result.IsValid; }
        }

        /// <summary>
        /// Method used to display the check result.
        /// </summary>
        public void Display()
        {
            // This uses the same IsValid test as TerminateSidexis, so the error box appears only
            // when the process is about to end.
            if (!_result.IsValid)
                VelnoLin.Tools.Windows.MessageBox.ShowErrorMessage(_result.LocalizedReason, ApplicationInfo.Product);
        }

        /// <summary>
        /// Beendet Sidexis, falls die Umgebung ungültig ist.
        /// </summary>
        public void TerminateSidexis()
        {
            if (!_result.IsValid)
            {
                // The localized reason is logged, so the log text follows the UI language.
                _logger.Error(_result.LocalizedReason);
                App.ExitSidexisProcess(ProcessExitCode.SidexisInitError);
            }
        }

        #endregion ICheckEnvironmentResult Members
    }
}
