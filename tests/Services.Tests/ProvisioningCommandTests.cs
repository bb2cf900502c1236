using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;
using Evvovik.Business.Provisioning.Registration;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container;
using Xunit;

namespace Services.Tests
{
    /// <summary>
    /// A provisioning command run as the provisioning's registrations run it: the command service of
    /// ProvisioningCommandsBootstrapperConfiguration creates the command's handler, which writes the server's
    /// configuration files into its install folder.
    /// </summary>
    public class ProvisioningCommandTests : IDisposable
    {
        private readonly string _installLocation = Path.Combine(Path.GetTempPath(), "h126-provisioning-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(_installLocation, true);
        }

        [Fact]
        public async Task AdjustServerConfigurationFiles_WritesTheServersConfiguration()
        {
            Directory.CreateDirectory(_installLocation);
            File.WriteAllText(Path.Combine(_installLocation, "SidexisRestService.exe.config"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings><add key=\"DataServices.DataFolder\" value=\"Data\" /></appSettings></configuration>");

            using (var container = new OwsContainer())
            {
                container.RegisterSingletonInstance<ILoggerService>(LoggerService.GetInstance());
                new ProvisioningCommandsBootstrapperConfiguration().ConfigureContainer(container);

                await container.Resolve<IAsyncCommandService>().ExecuteAsync(new AdjustServerConfigurationFilesCommand
                {
                    InstallLocation = _installLocation,
                    SidexisServerName = "SERVER01",
                    NonSslPort = 42927,
                    SslPort = 42928,
                    AppServiceSslPort = 42929,
                    SecuredDataServicesPort = 42930,
                    HighSecuredAppServicesPort = 42931,
                    RabbitMqServerName = "SERVER01",
                    RabbitMqServicePort = 42932,
                    MediaShare = MediaShareFactory.CreateRemoteMediaShare("SERVER01"),
                    SecureMediaShare = MediaShareFactory.CreateRemoteSecureMediaShare("SERVER01"),
                    SqlConnectionString = @"Data Source=SERVER01\SIDEXIS_SQL;Initial Catalog=SIDEXIS;User ID=S4DBUser;Password=secret"
                }, CancellationToken.None);
            }

            var consumer = XDocument.Load(Path.Combine(_installLocation, "ServiceConsumer.config")).Root;
            Assert.Equal("SERVER01", (string)consumer.Attribute("OwsServer"));
            Assert.Equal("42928", (string)consumer.Attribute("DataServicesPort"));
            Assert.Equal("Service", (string)consumer.Attribute("OwsRestRole"));

            var groups = XDocument.Load(Path.Combine(_installLocation, "ServiceConfiguration.config")).Root.Element("serviceGroups").Elements("add")
                .ToDictionary(e => (string)e.Attribute("name"), e => (string)e.Attribute("baseUrl"));
            Assert.StartsWith("https://SERVER01:42928/", groups["DataServices"]);
            Assert.StartsWith("http://SERVER01:42927/", groups["AppServices"]);

            var shares = XDocument.Load(Path.Combine(_installLocation, "MediaShare.config")).Root;
            Assert.Equal(@"\\SERVER01\PDATA", (string)shares.Attribute("uncPath"));
            Assert.Equal(@"\\SERVER01\PDATA_SECURE", (string)shares.Attribute("secUncPath"));

            var settings = XDocument.Load(Path.Combine(_installLocation, "SidexisRestService.exe.config")).Root.Element("appSettings").Elements("add")
                .ToDictionary(e => (string)e.Attribute("key"), e => (string)e.Attribute("value"));
            Assert.Equal("SqlServer", settings["DataServices.Database"]);
            Assert.Contains("Initial Catalog=SIDEXIS", settings["DataServices.ConnectionString"]);
            Assert.Equal("Data", settings["DataServices.DataFolder"]);
        }
    }
}
