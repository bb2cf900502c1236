using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning;
using Evvovik.Business.Provisioning.Commands.Progress;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;
using Evvovik.Business.Provisioning.Contracts;
using Evvovik.Business.Provisioning.Engines;
using Evvovik.Business.Provisioning.Model;
using Evvovik.Business.Provisioning.Models;
using Evvovik.Business.Provisioning.Models.Access;
using Evvovik.Business.Provisioning.Registration;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Advanced.WindowsUserManagement;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Tools.Extensions.Container;
using MediaShareFactory = VelnoLin.Business.Provisioning.Model.MediaShareFactory;
using OperationType = VelnoLin.Business.Provisioning.Model.OperationType;
using ResourceType = VelnoLin.Business.Provisioning.Model.ResourceType;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// Provisioning as its registrations (ProvisioningCommandsBootstrapperConfiguration) run it: the engine runs an
    /// operation's command chain from the models; the command service creates a command's handler, which writes the
    /// server's configuration files into its install folder.
    /// </summary>
    public class ProvisioningCommandTests : IDisposable
    {
        private readonly string _installLocation = Path.Combine(Path.GetTempPath(), "h126-provisioning-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_installLocation))
            {
                Directory.Delete(_installLocation, true);
            }
        }

        [Fact]
        public async Task ProvisioningEngine_CommonUninstall_DeletesTheServiceUserOfTheModel()
        {
            // The machine's account (the Windows user management stand-in) that an earlier installation created.
            WindowsUserManager.CreateLocalWindowsUser("h126svc", "Provision#2026");

            using (var container = new OwsContainer())
            {
                container.RegisterSingletonInstance<ILoggerService>(LoggerService.GetInstance());
                new ProvisioningCommandsBootstrapperConfiguration().ConfigureContainer(container);
                using (container.Resolve<IModelAccessProvider<CommonProvisioningModel>>().AccessForWrite(out var model))
                {
                    model.Username = "h126svc";
                }

                var engine = container.Resolve<IAsyncProvisioningOperationsProvider>();
                var progress = new List<ProvisioningEngineProgressInfo>();
                using (engine.SubscribeToProgress(new ProgressObserver(progress.Add)))
                {
                    await engine.ExecuteAsync(new ProvisioningOperation { ProvisioningType = ProvisioningType.Common, ProvisioningMode = ProvisioningMode.Uninstall },
                        CancellationToken.None);
                }

                Assert.Null(WindowsUserManager.GetLocalWindowsUserOrDefault("h126svc"));
                Assert.Equal(ProvisioningEngineExecutionProgressType.SuccessfullyDone, progress.Last().Type);
                Assert.Equal(100, progress.Last().Progress);
            }
        }

        [Fact]
        public async Task ServerCleanup_MovesTheFactorysFileMoves()
        {
            var source = Path.Combine(_installLocation, "MovedMedia.log");
            var destination = Path.Combine(_installLocation, "secure", "Log", "MovedMedia.log");
            Directory.CreateDirectory(_installLocation);
            File.WriteAllText(source, "log");

            await ExecuteServerCleanupAsync(new CleanupDescriptor(source, destination));

            Assert.False(File.Exists(source));
            Assert.Equal("log", File.ReadAllText(destination));
        }

        [Fact]
        public async Task ServerCleanup_FailsWhenAMoveFails()
        {
            var source = Path.Combine(_installLocation, "MovedMedia.log");
            Directory.CreateDirectory(_installLocation);
            File.WriteAllText(source, "log");
            // The destination's folder cannot be made: a file holds its name.
            var blocker = Path.Combine(_installLocation, "secure");
            File.WriteAllText(blocker, "");

            await Assert.ThrowsAnyAsync<Exception>(() => ExecuteServerCleanupAsync(new CleanupDescriptor(source, Path.Combine(blocker, "Log", "MovedMedia.log"))));
            Assert.True(File.Exists(source));
        }

        [Fact]
        public void LegacyServerModel_IntegratedSecurity_LoginAdjustmentNamesTheAuthorizedWindowsUsers()
        {
            var model = new LegacyServerProvisioningModel();
            model.DatabaseServerAuthorizatedUsers.Add(@"CLINIC\dr.lee");

            var account = model.GetSqlServerLoginAdjustmentRequest().SqlServerAccounts.First();

            Assert.Equal(SqlServerAccountType.WindowsUserAccount, account.SqlServerAccountType);
            Assert.Equal(@"CLINIC\dr.lee", account.LoginName);
        }

        private static async Task ExecuteServerCleanupAsync(IServerCleanupDescriptor descriptor)
        {
            using (var container = new OwsContainer())
            {
                container.RegisterSingletonInstance<ILoggerService>(LoggerService.GetInstance());
                new ProvisioningCommandsBootstrapperConfiguration().ConfigureContainer(container);

                await container.Resolve<IAsyncCommandService>().ExecuteAsync(
                    new ServerCleanupCommand(new UserCredentials("h126svc", "Provision#2026"), new List<IServerCleanupDescriptor> { descriptor }),
                    CancellationToken.None);
            }
        }

        /// <summary>A file move as the server provisioning command factory emits it (OperationType.MoveFile).</summary>
        private sealed class CleanupDescriptor : IServerCleanupDescriptor
        {
            public CleanupDescriptor(string sourcePath, string destinationPath)
            {
                SourcePath = sourcePath;
                DestinationPath = destinationPath;
            }

            public OperationType OperationType => OperationType.MoveFile;

            public ResourceType ResourceType => ResourceType.File;

            public string SourcePath { get; }

            public string DestinationPath { get; }
        }

        private sealed class ProgressObserver : IObserver<ProvisioningEngineProgressInfo>
        {
            private readonly Action<ProvisioningEngineProgressInfo> _onNext;

            public ProgressObserver(Action<ProvisioningEngineProgressInfo> onNext) => _onNext = onNext;

            public void OnNext(ProvisioningEngineProgressInfo value) => _onNext(value);

            public void OnError(Exception error)
            {
            }

            public void OnCompleted()
            {
            }
        }

        [Fact]
        public async Task AdjustServerConfigurationFiles_WritesTheServersConfiguration()
        {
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
                    SecureMediaShare = MediaShareFactory.CreateRemoteSecureMediaShare("SERVER01")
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
        }
    }
}
