using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Stops and removes a Windows service, waiting up to the timeout in seconds.
    /// </summary>
    public class UninstallWindowsServiceRequest : IUninstallWindowsService
    {
        public UninstallWindowsServiceRequest(string serviceName, int serviceUninstallTimeOutInSec)
        {
            ServiceName = serviceName;
            ServiceUninstallTimeOutInSec = serviceUninstallTimeOutInSec;
        }

        public string ServiceName { get; }

        public int ServiceUninstallTimeOutInSec { get; }
    }
}
