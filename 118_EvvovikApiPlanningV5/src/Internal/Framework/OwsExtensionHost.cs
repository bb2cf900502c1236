/*
 * Stores the plugin's registration callbacks and later runs them against the injected registrars.
 * Each Configure method only null-checks a callback and keeps it in a field. Nothing is registered
 * until Initialize invokes the stored callbacks in a fixed order: media, settings, shell,
 * workspace, then export. A callback configured after Initialize is not applied unless Initialize
 * runs again. At shutdown, the shell registrar's closing action runs on a background task, and the
 * caller waits for it for at most two seconds.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Api.Planning.V5.Configuration;
using Evvovik.Api.Planning.V5.Internal.Export;
using Evvovik.Api.Planning.V5.Internal.MediaManagement;
using Evvovik.Api.Planning.V5.Internal.Other;
using Evvovik.Api.Planning.V5.Internal.Settings;
using Evvovik.Api.Planning.V5.Internal.WorkspaceAndPhaseManagement;
using Evvovik.Api.Planning.V5.Runtime.Settings;

namespace Evvovik.Api.Planning.V5.Internal.Framework
{
    /// <summary>
    /// Manages invocation of the Plugin by OWS.
    /// 
    /// Manages the invocation of the registered media, settings, shell, workspace and export callbacks.
    /// </summary>
    internal class OwsExtensionHost : IOwsExtensionHost, ISupportShutdown
    {
        /// <summary>
        /// The stored callbacks receive these injected registrar instances. The shell registrar
        /// also supplies the closing action that runs at shutdown.
        /// </summary>
        private readonly MediaRegistrar _mediaRegistrar;
        private readonly WorkspaceAndPhaseRegistrar _workspaceAndPhaseRegistrar;
        private readonly ShellRegistrar _shellRegistration;
        private readonly ExportRegistrar _exportRegistrar;
        private readonly SettingsRegistrar _settingsRegistrar;
        private readonly SettingsService _settingsService;

        /// <summary>
        /// Each field stays null until its Configure method is called, and Initialize skips any
        /// field that is still null. Calling a Configure method twice keeps only the last callback.
        /// </summary>
        private Action<IMediaRegistrar> _registerDescriptors;
        private Action<IWorkspaceAndPhaseRegistrar> _registerWorkspace;
        private Action<IShellRegistrar> _registerShell;
        private Action<IExportRegistrar> _registerExport;
        private Action<ISettingsRegistrar> _registerSettings;

        private readonly ILogger _logger;

        /// <summary>
        /// Returns the injected concrete service, typed as its interface.
        /// </summary>
        public ISettingsService SettingsService => _settingsService;

        public OwsExtensionHost(MediaRegistrar mediaRegistrar, WorkspaceAndPhaseRegistrar workspaceAndPhaseRegistrar, ShellRegistrar shellRegistration, ExportRegistrar exportRegistrar, SettingsRegistrar settingsRegistrar, SettingsService settingsService, ILoggerService loggerService)
        {
            _mediaRegistrar = mediaRegistrar;
            _workspaceAndPhaseRegistrar = workspaceAndPhaseRegistrar;
            _shellRegistration = shellRegistration;
            _exportRegistrar = exportRegistrar;
            _settingsRegistrar = settingsRegistrar;
            _settingsService = settingsService;
            _logger = loggerService.GetLogger(GetType());
        }

        #region OWS Plugin

        /// <summary>
        /// This is OWS Registration Method for the Media Type
        /// </summary>
        public void ConfigureMedia(Action<IMediaRegistrar> registerMedia)
        {
            // Each Configure method checks its callback for null before overwriting the field. A
            // stored callback is therefore either unset or non-null.
            Assertion.NotNull(registerMedia, () => registerMedia);
            _registerDescriptors = registerMedia;
        }

        /// <summary>
        /// This is OWS Registration Method for the Workspace
        /// </summary>
        public void ConfigureWorkspaces(Action<IWorkspaceAndPhaseRegistrar> registerWorkspace)
        {
            Assertion.NotNull(registerWorkspace, () => registerWorkspace);
            _registerWorkspace = registerWorkspace;
        }

        /// <summary>
        /// This is OWS Registration Method for the Shell
        /// </summary>
        public void ConfigureShell(Action<IShellRegistrar> registerShell)
        {
            Assertion.NotNull(registerShell, () => registerShell);
            _registerShell = registerShell;
        }

        /// <summary>
        /// This is OWS Registration Method for Service-Exports
        /// </summary>
        public void ConfigureExport(Action<IExportRegistrar> registerExport)
        {
            Assertion.NotNull(registerExport, () => registerExport);
            _registerExport = registerExport;
        }

        /// <summary>
        /// This is OWS Registration Method for Settings
        /// </summary>
        public void ConfigureSettings(Action<ISettingsRegistrar> registerSettings)
        {
            Assertion.NotNull(registerSettings, () => registerSettings);
            _registerSettings = registerSettings;
        }

        #endregion

        #region Desktop Plugin

        #region OWS SubModules

        /// <summary>
        /// Notifies the plugin to start the stop-notification- and event service ...
        /// </summary>
        public void BeginStopNotificationAndEvents()
        {
            // Any exception is swallowed so that shutdown continues. This covers the timeout, a
            // null closing action and an exception thrown by the closing action, which Wait
            // rethrows wrapped in an AggregateException.
            try
            {
                var cancellationTokenSource = new CancellationTokenSource();
                // The two-second limit applies to how long the caller waits, not to how long the
                // action runs. The token passed to StartNew only stops a task that has not started
                // yet. A running closing action is not interrupted, so it may still be executing
                // after this method returns.
                cancellationTokenSource.CancelAfter(TimeSpan.FromSeconds(2));
                var cancellationToken = cancellationTokenSource.Token;
                // Wait(cancellationToken) returns when the action completes or throws
                // OperationCanceledException once the token fires after two seconds.
                Task.Factory.StartNew(() =>
                {
                    _logger.Debug("Starting PlanningAPI ClosingAction...");
                    _shellRegistration.OnSidexisClosingAction.Invoke();
                    _logger.Debug("PlanningAPI ClosingAction finished/canceled...");
                }, cancellationToken).Wait(cancellationToken);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Notifies the plugin that the stop-notification ended ...
        /// </summary>
        public void EndStopNotificationAndEvents()
        {
        }
        #endregion

        internal void Initialize()
        {
            // The media and settings callbacks run before the shell, workspace and export
            // callbacks. Changing this order changes what each later callback can see in the
            // registrars.
            if (_registerDescriptors != null)
            {
                _registerDescriptors.Invoke(_mediaRegistrar);
            }
            if (_registerSettings != null)
            {
                _registerSettings.Invoke(_settingsRegistrar);
            }
            if (_registerShell != null)
            {
                _registerShell.Invoke(_shellRegistration);
            }
            if (_registerWorkspace != null)
            {
                _registerWorkspace.Invoke(_workspaceAndPhaseRegistrar);
            }
            if (_registerExport != null)
            {
                _registerExport.Invoke(_exportRegistrar);
                // Export plugins are registered only after the export callback has filled the
                // registrar, and only when an export callback was configured.
                _exportRegistrar.RegisterExportPlugins();
            }
        }

        #endregion

    }
}
