using System;
using System.IO;
using XgNetDeployProvider;
using Xunit;

namespace UnitTests.XgNetDeploy
{
    /// <summary>
    /// xUnit builds and disposes an instance per test, so each test gets its own empty folder.
    /// </summary>
    public class XgNetDeployConfigTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "xgnd-" + Guid.NewGuid().ToString("N"));

        public XgNetDeployConfigTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private void WriteIni(string text)
        {
            File.WriteAllText(Path.Combine(_folder, "XGNetDeploy.ini"), text);
        }

        [Fact]
        public void ModeAndTriggerAreReadFromTheConfigSectionOfTheIniInTheGivenFolder()
        {
            // Mode under [Other] is ignored; section, key and value match case-insensitively,
            // spaces around '=' are trimmed, and 2 maps to NoAutomaticUpdates.
            WriteIni("[Other]\r\nMode=2\r\n[config]\r\nmode = 2\r\nTRIGGER=onsidexisend\r\n");

            var config = XgNetDeployConfigProvider.ProvideXgNetDeployConfig(_folder);

            Assert.Equal(XgNetDeployStartMode.NoAutomaticUpdates, config.StartMode);
            Assert.Equal(XgNetDeployStartTrigger.OnSidexisEnd, config.StartTrigger);
        }

        [Fact]
        public void MissingOrUnknownValuesFallBackToNotifyOnSidexisStart()
        {
            // 7 is no defined mode and Trigger is absent, so both fall back to their defaults.
            WriteIni("[Config]\r\nMode=7\r\n");

            var config = XgNetDeployConfigProvider.ProvideXgNetDeployConfig(_folder);

            Assert.Equal(XgNetDeployStartMode.NotifyWhenUpdatesAreAvailable, config.StartMode);
            Assert.Equal(XgNetDeployStartTrigger.OnSidexisStart, config.StartTrigger);
        }

        [Fact]
        public void UpdateCheckRunsOnlyForTheConfiguredTriggerWhenNotificationsAreOn()
        {
            // The provider is created before the ini exists and rereads it on each call, as the
            // second write changes the result.
            var provider = new XgNetDeployProvider.XgNetDeployProvider(_folder);

            WriteIni("[Config]\r\nMode=NotifyWhenUpdatesAreAvailable\r\nTrigger=OnSidexisEnd\r\n");
            Assert.True(provider.IsSilentUpdateCheckRequiredFor(XgNetDeployStartTrigger.OnSidexisEnd));
            Assert.False(provider.IsSilentUpdateCheckRequiredFor(XgNetDeployStartTrigger.OnSidexisStart));

            WriteIni("[Config]\r\nMode=NoAutomaticUpdates\r\nTrigger=OnSidexisEnd\r\n");
            Assert.False(provider.IsSilentUpdateCheckRequiredFor(XgNetDeployStartTrigger.OnSidexisEnd));
        }

        [Fact]
        public void StartingAMissingToolThrowsWithTheExecutablePath()
        {
            var provider = new XgNetDeployProvider.XgNetDeployProvider(_folder);

            // The folder holds no XGNetDeploy.exe, and the message must name the full path that
            // was tried.
            var exception = Assert.Throws<Exception>(() => provider.StartXgNetDeploySilentNonBlocking("-s"));

            Assert.Contains(Path.Combine(_folder, "XGNetDeploy.exe"), exception.Message);
        }

        [Fact]
        public void UpdateParametersNameThePackageLast()
        {
            // The flags come first and the package name comes last.
            Assert.Equal("-s -now -auto -app Viewer", XgNetDeployParameterProvider.GetSilentImmediateAutoUpdateParamForTarget("Viewer"));
            Assert.Equal("-s", XgNetDeployParameterProvider.GetSilentUpdateCheckParam());
        }
    }
}
