using System;
using System.IO;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Processes;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Removes Windows services with the service control tool (sc.exe).
    /// </summary>
    public static class WindowsServiceOperations
    {
        /// <summary>
        /// Stops the service, waiting up to the timeout, and deletes it. A service that does not
        /// exist is no error.
        /// </summary>
        public static void UninstallWindowsService(IUninstallWindowsService uninstall, CancellationToken cancellationToken)
        {
            if (uninstall == null) throw new ArgumentNullException(nameof(uninstall));

            if (!WindowsServiceRuntimeOperations.DoesWindowsServiceExist(uninstall.ServiceName))
            {
                return;
            }

            WindowsServiceRuntimeOperations.StopWindowsService(uninstall.ServiceName, uninstall.ServiceUninstallTimeOutInSec, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            var tool = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "sc.exe");
            var exitCode = ProcessHandler.StartProcessAndWait(tool, $"delete \"{uninstall.ServiceName}\"", null,
                ProcessHandler.Options.Sync | ProcessHandler.Options.WaitForExit | ProcessHandler.Options.NoWindow, out var error);

            if (!string.IsNullOrEmpty(error))
            {
                throw new InvalidOperationException($"The service control tool could not be run. {error}");
            }

            var code = exitCode.GetValueOrDefault();
            if (code != 0)
            {
                throw new InvalidOperationException($"The Windows service '{uninstall.ServiceName}' could not be deleted (sc exit code {code}).");
            }
        }
    }
}
