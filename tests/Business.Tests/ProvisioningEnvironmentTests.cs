using Evvovik.Business.Provisioning.Contracts;
using Evvovik.Business.Provisioning.Extensions;
using VelnoLin.Services.ProvisioningService.Contracts;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The detection info a server job fills (InstallationEnvironmentDetectionInfoExtensions.PopulateByServerJob).
    /// </summary>
    public class ProvisioningEnvironmentTests
    {
        [Fact]
        public void PopulateByServerJob_ZeroDbPort_TakesTheDefaultPort()
        {
            // A port of zero counts as unset, so the populated info takes the default port instead
            // of keeping zero.
            var info = new InstallationEnvironmentDetectionInfo().PopulateByServerJob(new ProvisioningJobDescriptor { DbServer = "192.0.2.10", DbPort = 0 });

            Assert.Equal(42916, info.SqlServerInstancePort);
        }
    }
}
