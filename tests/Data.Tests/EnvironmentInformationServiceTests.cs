using System;
using System.IO;
using VelnoLin.Data.Environment;
using VelnoLin.Tools.Configuration;
using Xunit;

namespace Data.Tests
{
    public class EnvironmentInformationServiceTests
    {
        [Fact]
        public void ServerId_IsMadeOnce_AndKeptInTheDataFolder_AndTheTargetIsTheConfiguredServer()
        {
            var folder = Path.Combine(Path.GetTempPath(), "env-" + Guid.NewGuid().ToString("N"));
            try
            {
                // The second instance over the same folder acts as a restart: it must read the id
                // the first one kept. Its configuration factory returns null, so its target falls
                // back to the machine name.
                var first = new EnvironmentInformationService(folder, () => new ServiceConsumerConfiguration { Server = "srv01" });
                var afterRestart = new EnvironmentInformationService(folder, () => null);

                Assert.NotEqual(Guid.Empty, first.GetServerId());
                Assert.Equal(first.GetServerId(), afterRestart.GetServerId());
                Assert.Equal("srv01", first.GetServerTarget());
                Assert.Equal(Environment.MachineName, afterRestart.GetServerTarget());
            }
            finally
            {
                // The recursive delete also removes whatever the services wrote into the temporary
                // folder.
                Directory.Delete(folder, true);
            }
        }
    }
}
