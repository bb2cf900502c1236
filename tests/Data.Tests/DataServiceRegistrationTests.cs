using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NHibernate;
using VelnoLin.Common.Registration;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Environment;
using VelnoLin.Data.Environment.Contracts;
using VelnoLin.Data.FindingManagement;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.Management;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Management.File;
using VelnoLin.Data.MediaManagement;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.OrderManagement;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.PatientManagement;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.UserManagement;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The server's data services as the Service role's bootstrapper configurations register them, over the database
    /// in the data folder that App.config names (DataServices.DataFolder).
    /// </summary>
    [Collection("ProcessConfiguration")]
    public class DataServiceRegistrationTests
    {
        [Fact]
        public async Task ServiceRoleConfigurations_RegisterTheDataServices_OverTheDatabaseOfTheDataFolder()
        {
            // One assembly from each data project is passed so the factory can find the
            // bootstrapper configurations in all of them.
            var factory = new BootstrapperConfigurationFactory(new[]
            {
                typeof(DataRepository).Assembly, typeof(UserDataService).Assembly, typeof(MediaBaseDataService).Assembly,
                typeof(PatientDataService).Assembly, typeof(OrderDataService).Assembly, typeof(FindingDataService).Assembly,
                typeof(EnvironmentInformationService).Assembly, typeof(FileChunkRepository).Assembly
            });

            using (var container = new OwsContainer())
            {
                // Only the configurations mapped to the Service role and the shell layer are
                // applied. The resolves below check what those register.
                foreach (var configuration in factory.GetMappings(new ClientRoleRequirement(RestRole.Service), new ShellLayerRequirement()))
                    configuration.ConfigureContainer(container);

                Assert.IsType<MediaStorageDataService>(container.Resolve<IMediaStorageDataService>());
                Assert.IsType<OrderDataService>(container.Resolve<IOrderDataService>());
                Assert.IsType<FindingDataService>(container.Resolve<IFindingDataService>());
                Assert.IsType<RoleDataService>(container.Resolve<IRoleDataService>());
                Assert.IsType<DataRepository>(container.Resolve<IDataRepository>());
                // The session factory is resolved before the file check, so the database has been
                // opened by the time its file is asserted.
                container.Resolve<ISessionFactory>();
                Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DataServices", DatabaseSettings.DatabaseFileName)));

                // A fresh last name per run keeps both lookups exact even when the database
                // already holds rows from earlier runs.
                var lastName = "Reg" + Guid.NewGuid().ToString("N");
                container.Resolve<IUserDataService>().Save(new UserDto { FirstName = "Ann", LastName = lastName });
                Assert.Single(await container.Resolve<IUserDataService>().GetUsersByNameAsync("Ann", lastName));

                var patient = container.Resolve<IPatientDataService>().Save(new PatientDto { FirstName = "Bo", LastName = lastName, EntryDate = DateTime.Now });
                var query = new QueryList().AddQueryEntry(nameof(PatientCompactDto.LastName), lastName);
                var compact = container.Resolve<IPatientCompactDataService>();
                // The query filters on the unique last name, so index 0 is the patient just saved.
                Assert.Equal(patient.Guid, (await compact.TryGetPatientAtIndexAsync(0, query, CancellationToken.None)).Guid);

                var environment = container.Resolve<IEnvironmentInformationService>();
                // The "D" format is hyphenated with no braces; GetServerUid must return that exact
                // text.
                Assert.Equal(environment.GetServerId().ToString("D"), environment.GetServerUid());
            }
        }
    }
}
