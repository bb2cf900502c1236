using System;
using System.Linq;
using System.IO;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Removes and installs Windows services with the service control tool (sc.exe).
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
            Uninstall(uninstall.ServiceName, uninstall.ServiceUninstallTimeOutInSec, cancellationToken);
        }

        /// <summary>
        /// Deletes the service when it exists and creates it again for its executable (with the root url and the SQL
        /// Server as arguments), running under its account, started automatically, with its restart actions.
        /// </summary>
        public static void ReInstallWindowsService(IReInstallWindowsService install, CancellationToken cancellationToken)
        {
            if (install == null) throw new ArgumentNullException(nameof(install));
            if (!File.Exists(install.Executable)) throw new FileNotFoundException($"The service program '{install.Executable}' does not exist.", install.Executable);

            Uninstall(install.ServiceName, install.ServiceUninstallTimeOutInSec, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            var sqlServer = string.IsNullOrEmpty(install.SqlServerInstanceName) ? install.SqlServer : $"{install.SqlServer}\\{install.SqlServerInstanceName}";
            var binPath = $"\\\"{install.Executable}\\\" -rooturl=\\\"{install.RootUrl}\\\" -sqlserver=\\\"{sqlServer}\\\"";
            SystemTool.Run("sc.exe", $"create \"{install.ServiceName}\" binPath= \"{binPath}\" start= auto DisplayName= \"{install.DisplayName}\" obj= \"{install.User}\" password= \"{install.Password}\"",
                $"create the Windows service '{install.ServiceName}'");

            var restart = install.ServiceRestartDescriptor;
            if (restart != null && restart.RestartDelaysInMilliseconds?.Length > 0)
            {
                var actions = string.Join("/", restart.RestartDelaysInMilliseconds.Select(delay => $"restart/{delay}"));
                SystemTool.Run("sc.exe", $"failure \"{install.ServiceName}\" reset= {restart.ErrorFreePeriodUntilResetInSeconds} actions= {actions}",
                    $"set the restart actions of '{install.ServiceName}'");
            }
        }

        private static void Uninstall(string serviceName, int timeOutInSeconds, CancellationToken cancellationToken)
        {
            if (!WindowsServiceRuntimeOperations.DoesWindowsServiceExist(serviceName))
            {
                return;
            }

            WindowsServiceRuntimeOperations.StopWindowsService(serviceName, timeOutInSeconds, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            SystemTool.Run("sc.exe", $"delete \"{serviceName}\"", $"delete the Windows service '{serviceName}'");
        }
    }
}
