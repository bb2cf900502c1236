using System;
using VelnoLin.Common.Registration;
using VelnoLin.Data.Management;
using VelnoLin.Services.ProvisioningService.Business;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Extensions.Container;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The provisioning service as the Service role registers it, over the server's database: the records of the
    /// provisioning jobs and of the classic stations, through the controller the provisioning tools call.
    /// </summary>
    [Collection("ProcessConfiguration")]
    public class ProvisioningServiceTests
    {
        [Fact]
        public void ServiceRole_ProvisioningService_KeepsJobsAndLegacyStations()
        {
            // The factory collects the bootstrapper configurations of both assemblies.
            var factory = new BootstrapperConfigurationFactory(new[] { typeof(DataRepository).Assembly, typeof(ProvisioningService).Assembly });
            using (var container = new OwsContainer())
            {
                // Only the mappings that match the Service role and the shell layer are applied,
                // as the Service role would apply them.
                foreach (var configuration in factory.GetMappings(new ClientRoleRequirement(RestRole.Service), new ShellLayerRequirement()))
                    configuration.ConfigureContainer(container);

                var controller = new ProvisioningServiceController(container.Resolve<IProvisioningService>());
                var packageId = Guid.NewGuid();
                var versionId = Guid.NewGuid();
                var job = new ProvisioningJobDescriptor
                {
                    PackageId = packageId, VersionId = versionId, Target = "srv1", TargetType = TargetType.Server,
                    JobStatus = JobStatus.Succeeded, StartedAt = DateTime.Now, PdataPath = @"C:\PDATA"
                };
                Assert.True(controller.SaveJob(job).Succeeded);
                // A second job of the same package and version, for a station target, for the
                // client lookup below.
                controller.SaveJob(new ProvisioningJobDescriptor { PackageId = packageId, VersionId = versionId, Target = "ws1", TargetType = TargetType.Station, JobStatus = JobStatus.Succeeded });

                var initial = controller.GetServerInitialJob(new GetServerProvisioningJobRequest(packageId, versionId));
                Assert.Equal(@"C:\PDATA", initial.Result.PdataPath);
                // The station is asked for as "WS1" but was stored as "ws1", so the lookup ignores
                // case.
                Assert.Equal("ws1", controller.GetClientInitialJob(new GetClientProvisioningJobRequest(packageId, versionId, "WS1")).Result.Target);

                Assert.True(controller.Delete(new DeleteProvisioningJobRequest(packageId, versionId, job.Id)).Succeeded);
                Assert.Null(controller.GetServerInitialJob(new GetServerProvisioningJobRequest(packageId, versionId)).Result);
                // Deleting a job that no longer exists reports failure instead of succeeding
                // silently.
                Assert.False(controller.Delete(new DeleteProvisioningJobRequest(packageId, versionId, job.Id)).Succeeded);

                // A fresh station name per run, so the entry read back is this run's own.
                var station = "M" + Guid.NewGuid().ToString("N").Substring(0, 8);
                controller.RegisterLegacyStation(new RegisterLegacyStationRequest(station, @"\\srv1\PDATA\", @"\\srv1\PDATA"));
                // The station name is stored in upper case.
                Assert.Equal(station.ToUpperInvariant(), controller.GetLegacyData().Result.MasterStation);
                Assert.True(controller.UnregisterLegacyStation(new UnregisterLegacyStationRequest(true, station)).Succeeded);
            }
        }
    }
}
