// Stand-in for the Windows service queries of VelnoLin.Infrastructure.Advanced (the service control manager), which
// needs Windows: a service counts as installed and running while a process of its name runs on this machine.
using System.Diagnostics;

namespace VelnoLin.Infrastructure.Advanced.WindowsServiceManagement
{
    public static class ServiceHandler
    {
        public static bool DoesWindowsServiceExist(string serviceName) => IsWindowsServiceRunning(serviceName);

        public static bool IsWindowsServiceRunning(string serviceName)
        {
            var processes = Process.GetProcessesByName(serviceName);
            foreach (var process in processes)
                process.Dispose();
            return processes.Length > 0;
        }
    }
}
