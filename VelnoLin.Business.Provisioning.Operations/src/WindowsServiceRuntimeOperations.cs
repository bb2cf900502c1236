using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Starts, stops and restarts installed Windows services.
    /// </summary>
    public static class WindowsServiceRuntimeOperations
    {
        public static bool DoesWindowsServiceExist(string serviceName)
        {
            if (string.IsNullOrWhiteSpace(serviceName)) throw new ArgumentException("No service name is given.", nameof(serviceName));

            return ServiceController.GetServices().Any(service => string.Equals(service.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Stops the service unless it is stopped already, waiting up to the timeout. Throws
        /// <see cref="System.ServiceProcess.TimeoutException"/> when the service does not stop in time.
        /// </summary>
        public static void StopWindowsService(string serviceName, int timeOutInSeconds, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            using (var service = new ServiceController(serviceName))
            {
                Stop(service, timeOutInSeconds);
            }
        }

        /// <summary>
        /// Stops the service (unless stopped) and starts it again, waiting up to
        /// <see cref="IRestartWindowsService.WaitPeriod"/> seconds for each change.
        /// </summary>
        public static void RestartWindowsService(IRestartWindowsService restart, CancellationToken cancellationToken)
        {
            if (restart == null) throw new ArgumentNullException(nameof(restart));
            if (string.IsNullOrWhiteSpace(restart.ServiceName)) throw new ArgumentException("No service name is given.", nameof(restart));
            RestartWindowsService(restart.ServiceName, restart.WaitPeriod, cancellationToken);
        }

        /// <summary>
        /// Stops the service (unless stopped) and starts it again, waiting up to the timeout for each change.
        /// </summary>
        public static void RestartWindowsService(string serviceName, int timeOutInSeconds, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            using (var service = new ServiceController(serviceName))
            {
                Stop(service, timeOutInSeconds);
                cancellationToken.ThrowIfCancellationRequested();
                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(timeOutInSeconds));
            }
        }

        private static void Stop(ServiceController service, int timeOutInSeconds)
        {
            service.Refresh();
            if (service.Status == ServiceControllerStatus.Stopped)
            {
                return;
            }

            if (service.Status != ServiceControllerStatus.StopPending)
            {
                service.Stop();
            }

            service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(timeOutInSeconds));
        }
    }
}
