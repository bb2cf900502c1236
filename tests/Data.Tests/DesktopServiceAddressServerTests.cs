using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using Evvovik.Sidexis.Business.Common.Contracts.MediaRelocation;
using Evvovik.Sidexis.Business.Common.Contracts.Services;
using Evvovik.Sidexis.Services.Common.Contracts.InternalErasers;
using Evvovik.Sidexis.Services.Common.Contracts.RawDataEraser;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The desktop program's (114) WCF proxies reach the hosts of the server's start: its configuration names the
    /// server's base address and no client endpoints, so each proxy takes the binding of the address's scheme.
    /// </summary>
    public partial class ServerStartTests
    {
        [Fact]
        public void DesktopConfiguration_NamesTheServersWcfAddress_WhereItsProxiesReachTheServersHosts()
        {
            var desktopConfig = XDocument.Load(Path.Combine(ServerFolder, "..", "..", "..", "114_Sidexis3G", "bin", "Debug", "Sidexis3G.exe.config"));
            string BaseAddress(XDocument config) => (string)config.Root.Element("appSettings").Elements("add")
                .Single(e => (string)e.Attribute("key") == OwsServiceEndpoints.BaseAddressSetting).Attribute("value");
            var serverConfig = XDocument.Load(Path.Combine(ServerFolder, "SidexisRestService.exe.config"));
            Assert.Equal(BaseAddress(serverConfig), BaseAddress(desktopConfig));
            Assert.Null(desktopConfig.Root.Element("system.serviceModel"));

            // The proxies of 039's media relocation, 141's raw data eraser, the desktop start's server check (114) and the
            // erasers, at that address on this server's port.
            var baseAddress = new UriBuilder(BaseAddress(desktopConfig)) { Port = _server.ServiceHostPort }.Uri;
            using (var desktop = new OwsContainer())
            {
                desktop.RegisterClientProxy<IOutsourcedMediaMigrationDataService>("mediaMigration", new Uri(baseAddress, "mediaMigration"));
                desktop.RegisterClientProxy<IRawDataEraserService>("rawDataEraser", new Uri(baseAddress, "rawDataEraser"));
                desktop.RegisterClientProxy<IServerAliveService>("serverAliveService", new Uri(baseAddress, "serverAliveService"));
                desktop.RegisterClientProxy<IMediaEraser>(nameof(IMediaEraser), new Uri(baseAddress, nameof(IMediaEraser)));
                desktop.RegisterClientProxy<IPatientEraser>(nameof(IPatientEraser), new Uri(baseAddress, nameof(IPatientEraser)));

                // The server's migration answers for a medium it does not hold with a fault (an unreached host would not).
                Assert.Throws<FaultException>(() => desktop.Resolve<IOutsourcedMediaMigrationDataService>().Migrate(Guid.NewGuid()));
                Assert.NotNull(desktop.Resolve<IRawDataEraserService>().GetCurrentSettings());

                // The server is there, with the message broker its notification configuration names.
                Assert.True(desktop.Resolve<IServerAliveService>().IsAvailable(out var rabbitMqHostName));
                Assert.Equal((string)serverConfig.Root.Element("notificationConfiguration").Element("ServerName").Attribute("value"), rabbitMqHostName);

                // The erasers are made with the raw data eraser service; the patient eraser skips a run of the media
                // eraser's category.
                var mediaCategory = desktop.Resolve<IMediaEraser>().GetSettings().RawDataCategories.Single();
                Assert.NotEqual(mediaCategory.Guid, desktop.Resolve<IPatientEraser>().GetSettings().RawDataCategories.Single().Guid);
                desktop.Resolve<IPatientEraser>().RunNow(false, null, mediaCategory);
            }
        }
    }
}
