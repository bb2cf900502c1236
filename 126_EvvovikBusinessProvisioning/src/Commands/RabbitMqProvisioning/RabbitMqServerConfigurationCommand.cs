/*
 * Data-only command carrying the settings for configuring the RabbitMQ server: Erlang home,
 * advanced config file, host and port, certificate and key files, virtual host, credentials and a
 * restart timeout. The two int properties default to 0 and the strings to null until the caller
 * assigns them.
 */
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Business.Provisioning.Contracts;

using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.RabbitMqProvisioning
{
    /// <summary>
    /// Set RabbitMQ message broker server configuration..
    /// </summary>
    [CommandDescription( typeof(Resources), "ProvisioningStepRabbitMQServerConfigurationDescription" )]
    public class RabbitMqServerConfigurationCommand : ICommand, IRabbitMqServerConfiguration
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

        /// <summary>
        /// The restart timeout is measured in whole seconds.
        /// </summary>
        public int ServiceRestartTimeOutInSeconds { get; set; }
    }
}
