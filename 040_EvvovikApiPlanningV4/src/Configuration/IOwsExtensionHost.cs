using System;
using Evvovik.Api.Planning.V4.Runtime.Settings;

namespace Evvovik.Api.Planning.V4.Configuration
{
    /// <summary>
    /// The host an extension module configures itself on. Each callback is stored and run once when the program
    /// initializes the planning API; a later call replaces an earlier one.
    /// </summary>
    public interface IOwsExtensionHost
    {
        ISettingsService SettingsService { get; }

        void ConfigureMedia(Action<IMediaRegistrar> registerMedia);

        void ConfigureWorkspaces(Action<IWorkspaceAndPhaseRegistrar> registerWorkspace);

        void ConfigureShell(Action<IShellRegistrar> registerShell);

        void ConfigureExport(Action<IExportRegistrar> registerExport);

        void ConfigureSettings(Action<ISettingsRegistrar> registerSettings);
    }
}
