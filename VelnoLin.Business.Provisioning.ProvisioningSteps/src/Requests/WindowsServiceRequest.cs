namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Installs (or reinstalls) the program's Windows service under an account; the service gets
    /// the data services root URL and the SQL Server instance it works with.
    /// </summary>
    public class WindowsServiceRequest
    {
        public WindowsServiceRequest(string serviceName, string executable, string user, string password, string rootUrl, string sqlServer, string sqlServerInstanceName, string displayName, int serviceUninstallTimeOutInSec)
        {
            ServiceName = serviceName;
            Executable = executable;
            User = user;
            Password = password;
            RootUrl = rootUrl;
            SqlServer = sqlServer;
            SqlServerInstanceName = sqlServerInstanceName;
            DisplayName = displayName;
            ServiceUninstallTimeOutInSec = serviceUninstallTimeOutInSec;
        }

        public string ServiceName { get; }

        public string Executable { get; }

        public string User { get; }

        public string Password { get; }

        public string RootUrl { get; }

        public string SqlServer { get; }

        public string SqlServerInstanceName { get; }

        public string DisplayName { get; }

        public int ServiceUninstallTimeOutInSec { get; }
    }
}
