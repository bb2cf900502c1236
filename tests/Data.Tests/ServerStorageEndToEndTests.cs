using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Data.ChunkManagement.Client;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Client;
using VelnoLin.Data.PatientManagement.Client;
using VelnoLin.Data.UserManagement.Client;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.WebApi;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The server's start keeps what the program's clients store: a role and a user saved through the data service
    /// clients' own CRUD calls (108, addressed by the DTO's name), a patient saved by the patient storage client and a
    /// medium stored by the media storage client are found again, also after the server's process was stopped and
    /// started again over the same data folder.
    /// </summary>
    public class ServerStorageEndToEndTests
    {
        [Fact]
        public async Task StoredRecordsAndMedia_AreFoundThroughTheServer_AlsoAfterItRestarts()
        {
            using (var server = await ServerStartTests.RunningServer.StartAsync())
            {
                // 108's CRUD calls send with a plain HttpClient, which accepts a server certificate that the machine
                // trusts: installation trusts the server's root; here the user's root store holds the certificate the
                // test installed for the server while the test runs.
                using (server.TrustCertificate())
                {
                    var logger = new NullLoggerService();
                    ClientConfiguration Configuration() => server.CreateNamedClientConfiguration();

                    var roles = new RoleDataServiceClient(Configuration(), logger);
                    var users = new UserDataServiceClient(Configuration(), logger);
                    var lastName = "Hopper-" + Guid.NewGuid().ToString("N");
                    var role = await roles.SaveAsync(new RoleDto { Guid = Guid.NewGuid(), RoleName = "Dentist-" + lastName, IsVisible = true }, CancellationToken.None);
                    Assert.NotEqual(0, role.Key);
                    Assert.Contains(await roles.GetAllAsync(0, 100, CancellationToken.None), r => r.Key == role.Key);
                    var user = await users.SaveAsync(new UserDto { Guid = Guid.NewGuid(), FirstName = "Grace", LastName = lastName, IsActive = true, Roles = new[] { role } }, CancellationToken.None);
                    var other = await users.SaveAsync(new UserDto { Guid = Guid.NewGuid(), FirstName = "Ada", LastName = lastName, IsActive = true, Roles = new[] { role } }, CancellationToken.None);
                    await users.DeleteAsync(other.Key, CancellationToken.None);

                    var patient = (await new PatientStorageServiceClient(Configuration(), logger).SavePatientAsync(
                        new PatientCompactDto { Guid = Guid.NewGuid(), FirstName = "Grace", LastName = lastName, CardId = "C-2", EntryDate = DateTime.Today }, CancellationToken.None)).ResultValue;
                    var medium = new MediaBaseDto { PatientKey = patient.Key, Name = "pan", Descriptor = new MediaBaseDescriptorDto { LogicalName = "XRay2D.Pan" } };
                    using (var info = new MediaStorageInfoFactory().Create(medium, new MemoryStream(Encoding.UTF8.GetBytes("image " + lastName)), ".dcm", null, null))
                    {
                        await new MediaStorageDataServiceClient(Configuration(), logger).SaveAsync(info, CancellationToken.None);
                    }

                    for (var run = 0; run < 2; run++)
                    {
                        if (run == 1)
                        {
                            await server.RestartAsync();
                            Assert.True(File.Exists(Path.Combine(server.Folder, "Data", "Sidexis.db")));
                        }

                        Assert.Equal(user.Guid, Assert.Single(await users.GetUsersByNameAsync(null, lastName)).Guid);
                        Assert.Equal(role.RoleName, (await users.GetByKeyAsync(user.Key, CancellationToken.None)).Roles.Single().RoleName);
                        var patients = new PatientDataServiceClient(Configuration(), logger);
                        Assert.Equal(patient.Key, (await patients.GetByGuidAsync(patient.Guid, CancellationToken.None)).Key);

                        var listed = Assert.Single(await new MediaBaseDataServiceClient(Configuration(), logger)
                            .SearchMediaBaseDtosAsync(new QueryList().AddQueryEntry(nameof(MediaBaseDto.PatientKey), patient.Key), 10, 0, CancellationToken.None));
                        using (var chunk = await new ChunkServiceClient(Configuration(), logger).LoadAsync(listed.FilePath, CancellationToken.None))
                        {
                            Assert.Equal("image " + lastName, new StreamReader(chunk).ReadToEnd());
                        }
                    }
                }
            }
        }
    }
}
