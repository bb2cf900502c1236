using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Points the program's RabbitMQ client configuration (next to the executable) at the server.
    /// </summary>
    public class RabbitMQClientConfigurationRequest : IRabbitMQClientConfiguration
    {
        public RabbitMQClientConfigurationRequest(string exePath, string serverName)
        {
            ExePath = exePath;
            ServerName = serverName;
        }

        public string ExePath { get; }

        public string ServerName { get; }
    }
}
