using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Restarts a Windows service, waiting up to WaitPeriod seconds for each state change.
    /// </summary>
    public class RestartWindowsServiceRequest : IRestartWindowsService
    {
        public RestartWindowsServiceRequest(string serviceName, int waitPeriod)
        {
            ServiceName = serviceName;
            WaitPeriod = waitPeriod;
        }

        public string ServiceName { get; }

        public int WaitPeriod { get; }
    }
}
