/*
 * Builds the RabbitMQ provisioning commands from a shared provisioning model that is reached
 * through an access provider. The configuration and firewall-adjust methods each open a read scope
 * on the model and copy its values into a new command inside that scope. The configuration
 * command's certificate and key paths are derived from the model's install location. The remove
 * command reads no model and names the rule to delete, so its name has to match the one the adjust
 * command creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VelnoLin.Infrastructure.Advanced.FirewallManagement;
using VelnoLin.Infrastructure.DatabaseManagement;
using Evvovik.Business.Provisioning.Commands.Attributes;
using Evvovik.Business.Provisioning.Commands.RabbitMqProvisioning;
using Evvovik.Business.Provisioning.Models.Access;

namespace Evvovik.Business.Provisioning.Commands.Factories
{
    /// <summary>
    /// Provides a factory for the 'RabbitMqProvisioning' context.
    /// </summary>
    public class RabbitMqProvisioningCommandFactory : IContextualCommandFactory
    {
        /// <summary>
        /// The model is reached only through AccessForRead scopes, and the factory keeps no copy of
        /// its values between calls.
        /// </summary>
        private readonly IModelAccessProvider<Models.RabbitMqProvisioningModel> _modelAccess;

        /// <summary>
        /// Initializes a new instance of the <see cref="RabbitMqProvisioningCommandFactory"/> class.
        /// </summary>
        /// <param name="modelAccess">Provides read and write access to the underlying RabbitMQ server provisioning model.</param>
        public RabbitMqProvisioningCommandFactory(IModelAccessProvider<Models.RabbitMqProvisioningModel> modelAccess)
        {
            // Rejecting null here lets every factory method use the provider without checking it
            // again.
            _modelAccess = modelAccess ?? throw new ArgumentNullException(nameof(modelAccess));
        }

        /// <summary>
        /// Gets a command for configuring RabbitMQ server.
        /// </summary>
        [CommandFactoryMethod]
        public RabbitMqServerConfigurationCommand CreateRabbitMqServerConfigurationCommand()
        {
            // Each model value is read inside this using block, so the command is fully built
            // before the read scope is disposed on return.
            using (_modelAccess.AccessForRead(out var rabbitMqConfigModel))
            {
                // This path comes from a static method on the model type and not from the instance
                // read above.
                string advancedConfigFileName = Models.RabbitMqProvisioningModel.GetAdvancedConfigFullName();
                // For example, an install location of C:\Sidexis gives
                // C:\Sidexis\Installation\Provisioning\Resources.
                string resourcesDirectory = Path.Combine(
                    rabbitMqConfigModel.SidexisInstallLocation,
                    "Installation",
                    "Provisioning",
                    "Resources");
                // The CA certificate, server certificate and server key use fixed file names in
                // that resources directory.
                string caCertificateFile = Path.Combine(resourcesDirectory, "Sidexis[RabbitMQRoot].pem");
                string serverCertificateFile = Path.Combine(resourcesDirectory, "Sidexis[RabbitMQServer].pem");
                string serverKeyFile = Path.Combine(resourcesDirectory, "Sidexis[RabbitMQServer]-key.pem");
                return new RabbitMqServerConfigurationCommand
                {
                    AdvancedConfigFileFullName = advancedConfigFileName,
                    CaCertificateFileFullName = caCertificateFile,
                    ErlangHomeDirectory = rabbitMqConfigModel.ErlangHomeDirectory,
                    Password = rabbitMqConfigModel.Password,
                    ServerCertificateFileFullName = serverCertificateFile,
                    ServerHostName = rabbitMqConfigModel.ServerHostName,
                    ServerKeyFileFullName = serverKeyFile,
                    ServicePort = rabbitMqConfigModel.ServicePort,
                    User = rabbitMqConfigModel.User,
                    VirtualHost = rabbitMqConfigModel.VirtualHost,
                    ServiceRestartTimeOutInSeconds = rabbitMqConfigModel.ServiceRestartTimeOutInSeconds,
                };
            }
        }

        /// <summary>
        /// Gets a command for adjusting the firewall rules of RabbitMQ server.
        /// </summary>
        [CommandFactoryMethod]
        public AdjustRabbitMqFirewallRulesCommand CreateAdjustRabbitMqServerFirewallRulesCommand()
        {
            using (_modelAccess.AccessForRead(out var rabbitMqConfigModel))
            {
                // The list has a single TCP rule whose local ports contain only the model's
                // service port, so a port of 1234 opens just 1234.
                List<PortRuleDescriptor> portRules = new List<PortRuleDescriptor>
                {
                    new PortRuleDescriptor
                    {
                        // The remove command finds this rule by this exact name, so both strings
                        // must be changed together.
                        Name = "RabbitMQ for SIDEXIS 4",
                        Description = "Allow RabbitMQ for SIDEXIS 4",
                        InterfaceType = InterfaceType.RemoteAccess,
                        Protocol = Protocol.TCP,
                        LocalPorts = new PortDescriptor(new[] { rabbitMqConfigModel.ServicePort })
                    }
                };
                return new AdjustRabbitMqFirewallRulesCommand
                {
                    PortRuleDescriptors = portRules
                };
            }
        }

        /// <summary>
        /// Gets a command for removing firewall rules from RabbitMQ server.
        /// </summary>
        [CommandFactoryMethod]
        public RemoveRabbitMqFirewallRulesCommand CreateRemoveRabbitMqFirewallRulesCommand()
        {
            // No model is read here, so the rule can still be removed by name after the model's
            // port has changed.
            return new RemoveRabbitMqFirewallRulesCommand
            {
                FirewallRuleNames = new string[]
                {
                    "RabbitMQ for SIDEXIS 4"
                },
            };
        }
    }
}
