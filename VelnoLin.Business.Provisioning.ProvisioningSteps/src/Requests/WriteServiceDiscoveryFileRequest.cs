namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Writes the service discovery file that tells stations the services host and SSL port.
    /// </summary>
    public class WriteServiceDiscoveryFileRequest
    {
        public WriteServiceDiscoveryFileRequest(string filePath, string serviceHostName, int serviceSslPort)
        {
            FilePath = filePath;
            ServiceHostName = serviceHostName;
            ServiceSslPort = serviceSslPort;
        }

        public string FilePath { get; }

        public string ServiceHostName { get; }

        public int ServiceSslPort { get; }
    }
}
