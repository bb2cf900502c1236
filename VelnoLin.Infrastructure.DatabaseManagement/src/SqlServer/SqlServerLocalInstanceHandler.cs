using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Threading;
using Microsoft.Win32;
using VelnoLin.Infrastructure.Core;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// A SQL Server instance of this machine, as the registry (Instance Names\SQL) and the service control manager
    /// (MSSQLSERVER or MSSQL$instance) know it.
    /// </summary>
    public class SqlServerLocalInstanceHandler
    {
        private const string InstanceNamesKey = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";

        private readonly string _serverName;
        private readonly string _instanceName;

        public SqlServerLocalInstanceHandler(string serverName, string instanceName)
        {
            _serverName = serverName;
            _instanceName = string.IsNullOrEmpty(instanceName) ? "MSSQLSERVER" : instanceName;
        }

        /// <summary>
        /// A named instance SQLEXPRESS runs as service "MSSQL$SQLEXPRESS". The default instance
        /// runs as "MSSQLSERVER".
        /// </summary>
        private string ServiceName => _instanceName.Equals("MSSQLSERVER", StringComparison.OrdinalIgnoreCase) ? "MSSQLSERVER" : "MSSQL$" + _instanceName;

        /// <summary>Whether the server is this machine and the instance is installed on it.</summary>
        public bool DoesInstanceExist()
        {
            // A remote server returns false without reading the local registry.
            if (!NetworkHostHandler.IsOnLocalHost(_serverName))
            {
                return false;
            }

            // Registry64 reads the 64-bit view even from a 32-bit process.
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var names = baseKey.OpenSubKey(InstanceNamesKey))
            {
                // Value names under this key are the instance names. A missing key (no SQL Server
                // installed) gives false.
                return names?.GetValue(_instanceName) != null;
            }
        }

        public bool IsSqlInstanceRunning()
        {
            // Status throws if no service of that name exists.
            using (var service = new ServiceController(ServiceName))
            {
                return service.Status == ServiceControllerStatus.Running;
            }
        }

        public void StartSqlInstance(int timeoutInSeconds, CancellationToken cancellationToken)
        {
            // Cancellation is checked only here. The wait below cannot be cancelled.
            cancellationToken.ThrowIfCancellationRequested();
            using (var service = new ServiceController(ServiceName))
            {
                // Start throws if the service is already running.
                service.Start();
                // Throws System.ServiceProcess.TimeoutException if the service is not running
                // within the time given.
                service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(timeoutInSeconds));
            }
        }

        /// <summary>The fixed TCP port (IPAll) of each SQL Server instance installed on this machine.</summary>
        public static IReadOnlyCollection<(string InstanceName, int Port)> GetLocalSqlServerInstancesPorts()
        {
            var result = new List<(string InstanceName, int Port)>();
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var names = baseKey.OpenSubKey(InstanceNamesKey))
            {
                // The loop body runs only when names is not null, so names.GetValue below cannot
                // hit a null key.
                foreach (var instance in names?.GetValueNames() ?? new string[0])
                {
                    // The value data is the instance's registry folder name, which holds its
                    // network settings.
                    using (var ipAll = baseKey.OpenSubKey($@"SOFTWARE\Microsoft\Microsoft SQL Server\{names.GetValue(instance)}\MSSQLServer\SuperSocketNetLib\Tcp\IPAll"))
                    {
                        // Instances without a numeric fixed TcpPort, such as those on dynamic
                        // ports only, are left out.
                        if (int.TryParse(ipAll?.GetValue("TcpPort") as string, out var port))
                        {
                            result.Add((instance, port));
                        }
                    }
                }
            }

            return result;
        }
    }
}
