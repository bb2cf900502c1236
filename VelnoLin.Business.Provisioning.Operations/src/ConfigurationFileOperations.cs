using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Writes the configuration files that the programs read from their folder: ServiceConsumer.config (the
    /// server's host name, ports and the REST role), ServiceConfiguration.config (the base URL of each service
    /// group), RabbitMQSidexis3G.config (the notification server) and MediaShare.config (the media shares).
    /// </summary>
    internal static class ProgramConfigurationFiles
    {
        /// <summary>
        /// Both constants go into every base URL written to ServiceConfiguration.config. Changing
        /// either one changes the URLs of all five groups.
        /// </summary>
        public const string TenantPath = "evvovik/gbe";
        public const string TenantId = "817bb19c-95cb-40f3-9501-b7baa1d35cc5";

        /// <summary>
        /// Always writes the two service files. The RabbitMQ file is written only when a server
        /// name is given, and MediaShare.config only for a valid public share. Each file is
        /// replaced whole. Cancellation is checked before each file, so a cancelled run can leave
        /// earlier files new and later ones old.
        /// </summary>
        public static void Write(ILogger logger, string installLocation, string restRole, string serverName, int nonSslPort, int sslPort,
            int securedDataServicesPort, int appServiceSslPort, int highSecuredAppServicesPort, string rabbitMqServerName, int rabbitMqServicePort,
            string clientId, MediaShare mediaShare, MediaShare secureMediaShare, CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(installLocation)) throw new ArgumentException("No install location is given.", nameof(installLocation));
            if (string.IsNullOrWhiteSpace(serverName)) throw new ArgumentException("No server name is given.", nameof(serverName));
            // Creates the folder and any missing parents. An existing folder is kept as it is.
            Directory.CreateDirectory(installLocation);

            cancellationToken.ThrowIfCancellationRequested();
            // DataServicesPort takes sslPort and AppServicesPort takes nonSslPort. The service
            // groups below use the same pairing, so keep the two files consistent.
            Save(logger, installLocation, "ServiceConsumer.config", "Written by installation (provisioning): the server's host name and ports, and this station's REST role.",
                new XElement("serviceConsumer",
                    new XAttribute("OwsServer", serverName),
                    new XAttribute("DataServicesPort", sslPort),
                    new XAttribute("SecuredDataServicesPort", securedDataServicesPort),
                    new XAttribute("AppServicesPort", nonSslPort),
                    new XAttribute("SecuredAppServicesPort", appServiceSslPort),
                    new XAttribute("HighSecuredAppServicesPort", highSecuredAppServicesPort),
                    new XAttribute("OwsRestRole", restRole)));

            cancellationToken.ThrowIfCancellationRequested();
            Save(logger, installLocation, "ServiceConfiguration.config", "Written by installation (provisioning): the server's service groups.",
                new XElement("serviceConfiguration",
                    new XElement("serviceGroups",
                        Group("DataServices", $"https://{serverName}:{sslPort}/{TenantPath}/sidexis/{TenantId}"),
                        Group("SecuredDataServices", $"https://{serverName}:{securedDataServicesPort}/{TenantPath}/sidexis/{TenantId}"),
                        Group("AppServices", $"http://{serverName}:{nonSslPort}/{TenantPath}/{TenantId}"),
                        Group("SecuredAppServices", $"https://{serverName}:{appServiceSslPort}/{TenantPath}/{TenantId}"),
                        Group("HighSecuredAppServices", $"https://{serverName}:{highSecuredAppServicesPort}/{TenantPath}/{TenantId}"))));

            // Without a RabbitMQ server name the file is not written, and a file written earlier
            // is left unchanged.
            if (!string.IsNullOrWhiteSpace(rabbitMqServerName))
            {
                cancellationToken.ThrowIfCancellationRequested();
                Save(logger, installLocation, "RabbitMQSidexis3G.config", "Written by installation (provisioning): the notification server (RabbitMQ) and this station's client id.",
                    new XElement("notificationConfiguration",
                        Value("ServerName", rabbitMqServerName),
                        Value("VirtualHost", "sidexis"),
                        Value("Port", rabbitMqServicePort.ToString()),
                        Value("ClientId", clientId),
                        Value("DeleteExchangesOnDispose", "false")));
            }

            // The secure share is recorded only next to a valid public share. A valid secure share
            // on its own produces no file.
            if (mediaShare != null && mediaShare.IsValid)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // The UNC path is written, not FastPath, so the file never names a local folder.
                var root = new XElement("RepositoryRoot", new XAttribute("uncPath", mediaShare.UncPath.ToString()));
                if (secureMediaShare != null && secureMediaShare.IsValid)
                {
                    root.Add(new XAttribute("secUncPath", secureMediaShare.UncPath.ToString()));
                }

                Save(logger, installLocation, "MediaShare.config", "Written by installation (provisioning): the media shares of the server.", root);
            }
        }

        private static XElement Group(string name, string baseUrl) => new XElement("add", new XAttribute("name", name), new XAttribute("baseUrl", baseUrl));

        /// <summary>
        /// A null value becomes an empty attribute, because XAttribute throws on a null value.
        /// </summary>
        private static XElement Value(string name, string value) => new XElement(name, new XAttribute("value", value ?? string.Empty));

        private static void Save(ILogger logger, string folder, string fileName, string comment, XElement root)
        {
            var path = Path.Combine(folder, fileName);
            // The spaces make the comment read "<!-- text -->". Save overwrites an existing file.
            new XDocument(new XDeclaration("1.0", "utf-8", null), new XComment(" " + comment + " "), root).Save(path);
            // The logger is optional, and a null logger only skips this message.
            logger?.Info($"Configuration file '{path}' written.");
        }
    }

    /// <summary>
    /// Writes the server's configuration files into its install folder (REST role Service).
    /// </summary>
    public static class ServerConfigurationFileOperations
    {
        public static Task CreateOrUpdateConfigurationFilesAsync(ILogger logger, IAdjustServerConfigurationFiles configuration, CancellationToken cancellationToken)
        {
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));
            // The writing is synchronous, so it runs on the thread pool. A token that is already
            // cancelled keeps it from starting. The client id is "Srv_" plus this machine's name,
            // for example "Srv_PC01".
            return Task.Run(() => ProgramConfigurationFiles.Write(logger, configuration.InstallLocation, "Service", configuration.SidexisServerName,
                configuration.NonSslPort, configuration.SslPort, configuration.SecuredDataServicesPort, configuration.AppServiceSslPort,
                configuration.HighSecuredAppServicesPort, configuration.RabbitMqServerName, configuration.RabbitMqServicePort,
                "Srv_" + Environment.MachineName, configuration.MediaShare, configuration.SecureMediaShare, cancellationToken), cancellationToken);
        }
    }

    /// <summary>
    /// Writes a station's configuration files into its install folder (REST role Client).
    /// </summary>
    public static class ClientConfigurationFileOperations
    {
        public static Task CreateOrUpdateConfigurationFilesAsync(ILogger logger, IAdjustClientConfigurationFiles configuration, CancellationToken cancellationToken)
        {
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));
            // A blank ClientMachineName falls back to this machine, giving for example "Cli_PC01".
            var machine = string.IsNullOrWhiteSpace(configuration.ClientMachineName) ? Environment.MachineName : configuration.ClientMachineName;
            return Task.Run(() => ProgramConfigurationFiles.Write(logger, configuration.InstallLocation, "Client", configuration.SidexisServerName,
                configuration.NonSslPort, configuration.SslPort, configuration.SecuredDataServicesPort, configuration.AppServiceSslPort,
                configuration.HighSecuredAppServicesPort, configuration.RabbitMqServerName, configuration.RabbitMqServicePort,
                "Cli_" + machine, configuration.MediaShare, configuration.SecureMediaShare, cancellationToken), cancellationToken);
        }
    }

    /// <summary>
    /// Points a program's notification configuration (RabbitMQSidexis3G.config beside the program) at a RabbitMQ server.
    /// </summary>
    public static class RabbitMqClientConfigurationOperations
    {
        public static void OpenExeConfiguration(IRabbitMQClientConfiguration configuration, CancellationToken cancellationToken)
        {
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));
            cancellationToken.ThrowIfCancellationRequested();

            // The file sits next to the program: C:\App\x.exe gives
            // C:\App\RabbitMQSidexis3G.config. A path without a folder combines with an empty
            // string and resolves against the current directory.
            var file = Path.Combine(Path.GetDirectoryName(configuration.ExePath) ?? string.Empty, "RabbitMQSidexis3G.config");
            if (!File.Exists(file)) throw new FileNotFoundException($"The notification configuration '{file}' of '{configuration.ExePath}' does not exist.", file);

            var document = XDocument.Load(file);
            // Only ServerName changes, and the other elements keep their values. A missing
            // ServerName element is added as the first child.
            var serverName = document.Root.Element("ServerName");
            if (serverName == null)
            {
                document.Root.AddFirst(serverName = new XElement("ServerName"));
            }

            serverName.SetAttributeValue("value", configuration.ServerName);
            document.Save(file);
        }
    }
}
