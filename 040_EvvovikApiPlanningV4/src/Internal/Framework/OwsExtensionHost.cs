/*
 * Lets an extension declare its registrations as callbacks and runs them later against the
 * concrete registrars. Each Configure method only checks the callback for null and stores it, so a
 * later call for the same area replaces the earlier one. Initialize then invokes the stored
 * callbacks in a fixed order: media, settings, shell, workspaces, export. Areas that were never
 * configured are skipped.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.Api.Planning.V4.Configuration;
using Evvovik.Api.Planning.V4.Contracts;
using Evvovik.Api.Planning.V4.Internal.Export;
using Evvovik.Api.Planning.V4.Internal.MediaManagement;
using Evvovik.Api.Planning.V4.Internal.Other;
using Evvovik.Api.Planning.V5.Internal.Settings;
using Evvovik.Api.Planning.V4.Internal.WorkspaceAndPhaseManagement;
using Evvovik.Api.Planning.V4.Runtime.Settings;
using System;

namespace Evvovik.Api.Planning.V4.Internal.Framework
{
    internal class OwsExtensionHost : IOwsExtensionHost
    {
        private readonly MediaRegistrar _mediaRegistrar;
        private readonly WorkspaceAndPhaseRegistrar _workspaceAndPhaseRegistrar;
        private readonly ShellRegistrar _shellRegistration;
        private readonly ExportRegistrar _exportRegistrar;
        private readonly SettingsRegistrar _settingsRegistrar;
        private readonly SettingsService _settingsService;

        /// <summary>
        /// Each callback field stays null until its Configure method is called, and only Initialize
        /// reads it.
        /// </summary>
        private Action<IMediaRegistrar> _registerDescriptors;
        private Action<IWorkspaceAndPhaseRegistrar> _registerWorkspace;
        private Action<IShellRegistrar> _registerShell;
        private Action<IExportRegistrar> _registerExport;
        private Action<ISettingsRegistrar> _registerSettings;

        /// <summary>
        /// All registrars are injected as concrete types; Initialize hands them to the callbacks
        /// through their interfaces.
        /// </summary>
        public OwsExtensionHost(
            MediaRegistrar mediaRegistrar,
            WorkspaceAndPhaseRegistrar workspaceAndPhaseRegistrar,
            ShellRegistrar shellRegistration,
            ExportRegistrar exportRegistrar,
            SettingsRegistrar settingsRegistrar,
            SettingsService settingsService)
        {
            _mediaRegistrar = mediaRegistrar;
            _workspaceAndPhaseRegistrar = workspaceAndPhaseRegistrar;
            _shellRegistration = shellRegistration;
            _exportRegistrar = exportRegistrar;
            _settingsRegistrar = settingsRegistrar;
            _settingsService = settingsService;
        }


        /// <summary>
        /// Returns the injected service directly, so it is available before Initialize runs.
        /// </summary>
        public ISettingsService SettingsService => _settingsService;

        public void ConfigureMedia(Action<IMediaRegistrar> registerMedia)
        {
            Assertion.NotNull(registerMedia, () => registerMedia);
            _registerDescriptors = registerMedia;
        }

        public void ConfigureWorkspaces(Action<IWorkspaceAndPhaseRegistrar> registerWorkspace)
        {
            Assertion.NotNull(registerWorkspace, () => registerWorkspace);
            _registerWorkspace = registerWorkspace;
        }

        public void ConfigureShell(Action<IShellRegistrar> registerShell)
        {
            Assertion.NotNull(registerShell, () => registerShell);
            _registerShell = registerShell;
        }

        /// <summary>
        /// Only the callback is stored here; nothing reaches the export registrar until Initialize.
        /// </summary>
        public void ConfigureExport(Action<IExportRegistrar> registerExport)
        {
            Assertion.NotNull(registerExport, () => registerExport);
            _registerExport = registerExport;
        }


        public void ConfigureSettings(Action<ISettingsRegistrar> registerSettings)
        {
            Assertion.NotNull(registerSettings, () => registerSettings);
            _registerSettings = registerSettings;
        }

        /// <summary>
        /// Must run after the Configure calls, since it only sees the callbacks stored by then;
        /// each call invokes them again.
        /// </summary>
        internal void Initialize()
        {
            if (_registerDescriptors != null)
            {
                _registerDescriptors(_mediaRegistrar);
            }

            if (_registerSettings != null)
            {
                _registerSettings(_settingsRegistrar);
            }

            if (_registerShell != null)
            {
                _registerShell(_shellRegistration);
            }

            if (_registerWorkspace != null)
            {
                _registerWorkspace(_workspaceAndPhaseRegistrar);
            }

            if (_registerExport != null)
            {
                _registerExport(_exportRegistrar);
                // Runs after the callback so that the custom export configurations it added
                // through RegisterCustomExport become plugins; without an export callback, no
                // plugins are registered.
                _exportRegistrar.RegisterExportPlugins();
            }
        }
    }
}
