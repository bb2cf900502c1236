using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Configures the local RabbitMQ server: Erlang home, advanced config file, TLS certificates,
    /// port, virtual host and the broker account.
    /// </summary>
    public class RabbitMqServerConfigurationRequest : IRabbitMqServerConfiguration
    {
        public string ErlangHomeDirectory { get; set; }

        public string AdvancedConfigFileFullName { get; set; }

        public string ServerHostName { get; set; }

        public int ServicePort { get; set; }

        public string CaCertificateFileFullName { get; set; }

        public string ServerCertificateFileFullName { get; set; }

        public string ServerKeyFileFullName { get; set; }

        public string VirtualHost { get; set; }

        public string User { get; set; }

        public string Password { get; set; }

        public int ServiceRestartTimeOutInSeconds { get; set; }
    }
}
