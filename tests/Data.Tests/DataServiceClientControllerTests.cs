using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Environment.Client;
using VelnoLin.Data.Environment.Contracts;
using VelnoLin.Data.Environment.WebApi;
using VelnoLin.Data.MediaManagement.Client;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.MediaManagement.WebApi;
using VelnoLin.Data.UserManagement.Client;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Data.UserManagement.WebApi;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Diagnostics;
using VelnoLin.Tools.Extensions.WebApi.Serialization.Json;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The data service clients (073, 003 over 108/084) talk to the web API controllers (074, 004 over 011)
    /// hosted in-process by the ASP.NET Core test server, with the 084 problem-details error handler.
    /// </summary>
    public class DataServiceClientControllerTests
    {
        /// <summary>
        /// The default controller set: media, user and environment information.
        /// </summary>
        private static TestServer CreateServer(Action<IServiceCollection> registerServices) => CreateServer(registerServices,
            typeof(MediaBaseDataServiceController).Assembly, typeof(UserDataServiceController).Assembly, typeof(EnvironmentInformationServiceController).Assembly);

        /// <summary>The given services and the controllers of the given assemblies, hosted in-process behind the 084 error handler.</summary>
        internal static TestServer CreateServer(Action<IServiceCollection> registerServices, params Assembly[] controllerAssemblies)
        {
            var builder = new WebHostBuilder()
                .ConfigureServices(services =>
                {
                    // Added before the caller's registrations, so a caller that registers its own
                    // ILoggerService wins on resolve.
                    services.AddSingleton<ILoggerService>(new NullLoggerService());
                    registerServices(services);
                    // Version 2.2 lets action parameters take their binding source from model metadata,
                    // so a CancellationToken beside a [FromBody] parameter is not taken for a second body.
                    var mvc = services.AddMvc().SetCompatibilityVersion(CompatibilityVersion.Version_2_2);
                    // MVC finds controllers only in its application parts; the controllers in
                    // these assemblies are added as parts so routing can reach them.
                    foreach (var assembly in controllerAssemblies)
                    {
                        mvc.AddApplicationPart(assembly);
                    }

                    // The error handler's services and middleware go together; without them a
                    // failing controller gives no problem details for
                    // WebApiException.ProblemDetails to carry.
                    mvc.AddExceptionHandlerWithProblemDetails();
                })
                .Configure(app =>
                {
                    // Added before UseMvc so the handler wraps MVC and catches exceptions thrown
                    // by the controllers.
                    app.UseExceptionHandlerWithProblemDetails();
                    app.UseMvc();
                });
            return new TestServer(builder);
        }

        private static ClientConfiguration CreateConfiguration(TestServer server)
        {
            return new ClientConfiguration { HttpClient = server.CreateClient(), Serializer = new JsonSerializer() };
        }

        [Fact]
        public async Task MediaClient_CountsAndLooksUpOrders_ThroughTheController()
        {
            var service = new FakeMediaBaseDataService();
            var mediumGuid = Guid.NewGuid();
            // Only this guid maps to an order id, 42; any other guid misses.
            service.OrderIds[mediumGuid] = 42;
            using (var server = CreateServer(s => s.AddSingleton<IMediaBaseDataService>(service)))
            {
                var client = new MediaBaseDataServiceClient(CreateConfiguration(server), new NullLoggerService());

                // The fake always answers 3; LastPatientId shows the id 7 reached the service
                // intact.
                Assert.Equal(3, await client.GetCountByPatientId(7, CancellationToken.None));
                Assert.Equal(7, service.LastPatientId);

                // The guid goes out in the body through the client's serializer.
                Assert.Equal(42, await client.TryGetOrderIdByGuid(mediumGuid, CancellationToken.None));
                // An unknown guid makes the service return null, and the client must pass that on
                // as a null int?.
                Assert.Null(await client.TryGetOrderIdByGuid(Guid.NewGuid(), CancellationToken.None));
            }
        }

        [Fact]
        public async Task MediaClient_RaisesWebApiException_WhenTheServiceFails()
        {
            // FailRemoval makes the fake throw InvalidOperationException once it has recorded the
            // id.
            var service = new FakeMediaBaseDataService { FailRemoval = true };
            using (var server = CreateServer(s => s.AddSingleton<IMediaBaseDataService>(service)))
            {
                var client = new MediaBaseDataServiceClient(CreateConfiguration(server), new NullLoggerService());

                var exception = await Assert.ThrowsAsync<WebApiException>(() => client.RemoveDeletionTag(5, CancellationToken.None));

                // The server-side exception arrives as status 500 with a problem-details body, not
                // as the original exception type.
                Assert.Equal(500, exception.StatusCode);
                Assert.NotNull(exception.ProblemDetails);
                // The id was recorded, so the failure came from the service, not from routing or
                // binding.
                Assert.Equal(5, service.LastMediumId);
            }
        }

        [Fact]
        public async Task UserClient_FindsUsersByName_AndRejectsTwoEmptyNamesWithoutARequest()
        {
            var service = new FakeUserDataService();
            using (var server = CreateServer(s => s.AddSingleton<IUserDataService>(service)))
            {
                var client = new UserDataServiceClient(CreateConfiguration(server), new NullLoggerService());

                // includeInactive is left at its default, so the expected tuple checks that the
                // default true crosses the wire.
                var users = await client.GetUsersByNameAsync("Ada", null, includeDeleted: true);

                Assert.Equal("Ada", Assert.Single(users).FirstName);
                Assert.Equal(("Ada", (string)null, true, true), service.LastQuery);

                // Reset so any call that reaches the service would overwrite it.
                service.LastQuery = default;
                // A blank first name and a null last name count as two empty names; only the throw
                // is checked, not its type.
                await Assert.ThrowsAnyAsync<Exception>(() => client.GetUsersByNameAsync(" ", null));
                // Still default, so the client threw before sending a request.
                Assert.Equal(default, service.LastQuery);
            }
        }

        [Fact]
        public void EnvironmentClient_ReadsTheServerIdentity_ThroughTheController()
        {
            var serverId = Guid.NewGuid();
            var service = new FakeEnvironmentInformationService(serverId);
            using (var server = CreateServer(s => s.AddSingleton<IEnvironmentInformationService>(service)))
            {
                var client = new EnvironmentInformationServiceClient(CreateConfiguration(server), new NullLoggerService());

                // The blocking forms run the requests through the async ones.
                Assert.Equal(serverId, client.GetServerId());
                // "uid-7" is the fixed value of the fake's async member.
                Assert.Equal("uid-7", client.GetServerUid());
            }
        }

        /// <summary>
        /// The blocking members throw, so a pass shows the controller used only the async ones.
        /// </summary>
        private sealed class FakeEnvironmentInformationService : IEnvironmentInformationService
        {
            private readonly Guid _serverId;

            public FakeEnvironmentInformationService(Guid serverId) => _serverId = serverId;

            public Task<Guid> GetServerIdAsync(CancellationToken cancellationToken = default) => Task.FromResult(_serverId);
            public Task<string> GetServerUidAsync(CancellationToken cancellationToken = default) => Task.FromResult("uid-7");
            public Task<string> GetServerTargetAsync(CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public Guid GetServerId() => throw new NotSupportedException();
            public string GetServerTarget() => throw new NotSupportedException();
            public string GetServerUid() => throw new NotSupportedException();
        }

        /// <summary>
        /// Only the members the tests call are implemented; any other call fails with
        /// NotSupportedException.
        /// </summary>
        private sealed class FakeMediaBaseDataService : IMediaBaseDataService
        {
            public Dictionary<Guid, int> OrderIds { get; } = new Dictionary<Guid, int>();
            public bool FailRemoval { get; set; }
            /// <summary>
            /// LastPatientId and LastMediumId record what actually reached the service through the
            /// controller.
            /// </summary>
            public int LastPatientId { get; private set; }
            public int LastMediumId { get; private set; }

            public Task<int> GetPatientMediaCountAsync(int patientId, CancellationToken cancellationToken)
            {
                LastPatientId = patientId;
                return Task.FromResult(3);
            }

            public Task<int?> TryGetOrderIdByGuidAsync(Guid mediumGuid, CancellationToken cancellationToken = default)
                => Task.FromResult(OrderIds.TryGetValue(mediumGuid, out var id) ? id : (int?)null);

            public Task RemoveDeletionTagAsync(int mediumId, CancellationToken cancellationToken)
            {
                LastMediumId = mediumId;
                if (FailRemoval)
                    throw new InvalidOperationException("The medium is locked.");
                return Task.CompletedTask;
            }

            public Task AddDeletionTagAsync(int mediumId, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task AddDeletionTagForPatientMediaAsync(int patientId, CancellationToken cancellationToken) => throw new NotSupportedException();
            public void AddDeletionTagForPatientMedia(int patientId) => throw new NotSupportedException();
            public void RemoveDeletionTag(int mediumId) => throw new NotSupportedException();
            public Task RemoveDeletionTagForPatientMediaAsync(int patientId, CancellationToken cancellationToken) => throw new NotSupportedException();
            public void RemoveDeletionTagForPatientMedia(int patientId) => throw new NotSupportedException();
            public int GetPatientMediaCount(int patientId) => throw new NotSupportedException();
            public Task<bool> DoesMediumExistAsync(QueryList predicate, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public bool DoesMediumExist(QueryList predicate) => throw new NotSupportedException();
            public Task<IEnumerable<Guid>> GetGuidsAsync(QueryList predicate, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public IEnumerable<Guid> GetGuids(QueryList predicate) => throw new NotSupportedException();
            public Task<IEnumerable<int>> GetIdsAsync(QueryList predicate, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public IEnumerable<int> GetIds(QueryList predicate) => throw new NotSupportedException();
            public Task<IList<MediaBaseDto>> SearchMediaBaseDtosAsync(QueryList queryList, int pageSize, int pageIndex, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IList<MediaBaseDto> SearchMediaBaseDtos(QueryList queryList, int pageSize, int pageIndex) => throw new NotSupportedException();
            public Task<IList<MediaBaseDto>> SearchMediaByOrderIdsAsync(IList<int> orderKeys, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IList<MediaBaseDto> SearchMediaByOrderIds(IList<int> orderKeys) => throw new NotSupportedException();
            public int? TryGetOrderIdByGuid(Guid mediumGuid) => throw new NotSupportedException();
            public Task<List<MediaBaseDto>> GetAllAsync(int pageIndex, int pageSize, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<MediaBaseDto> GetByGuidAsync(Guid guid, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<MediaBaseDto> GetByKeyAsync(int key, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<MediaBaseDto> SaveAsync(MediaBaseDto item, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task DeleteAsync(int key, CancellationToken cancellationToken) => throw new NotSupportedException();
            public List<MediaBaseDto> GetAll(int pageIndex, int pageSize) => throw new NotSupportedException();
            public MediaBaseDto GetByGuid(Guid guid) => throw new NotSupportedException();
            public MediaBaseDto Save(MediaBaseDto item) => throw new NotSupportedException();
            public void Delete(int key) => throw new NotSupportedException();
            public MediaBaseDto GetByKey(int key) => throw new NotSupportedException();
        }

        private sealed class FakeUserDataService : IUserDataService
        {
            /// <summary>
            /// Records the arguments of the last call; default means no call arrived since the last
            /// reset.
            /// </summary>
            public (string FirstName, string LastName, bool IncludeDeleted, bool IncludeInactive) LastQuery { get; set; }

            public Task<IList<UserDto>> GetUsersByNameAsync(string firstName, string lastName, bool includeDeleted = false, bool includeInactive = true, CancellationToken cancellationToken = default)
            {
                LastQuery = (firstName, lastName, includeDeleted, includeInactive);
                // Echoes the first name so the test can see the result made the round trip.
                return Task.FromResult<IList<UserDto>>(new List<UserDto> { new UserDto { FirstName = firstName } });
            }

            public IList<UserDto> GetUsersByName(string firstName, string lastName, bool includeDeleted = false, bool includeInactive = true) => throw new NotSupportedException();
            public IList<UserDto> GetUsersByRoleName(string roleName, bool includeDeleted = false, bool includeInactive = true) => throw new NotSupportedException();
            public Task<IList<UserDto>> GetUsersByRoleNameAsync(string roleName, bool includeDeleted = false, bool includeInactive = true, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public Task<List<UserDto>> GetAllAsync(int pageIndex, int pageSize, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<UserDto> GetByGuidAsync(Guid guid, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<UserDto> GetByKeyAsync(int key, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<UserDto> SaveAsync(UserDto item, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task DeleteAsync(int key, CancellationToken cancellationToken) => throw new NotSupportedException();
            public List<UserDto> GetAll(int pageIndex, int pageSize) => throw new NotSupportedException();
            public UserDto GetByGuid(Guid guid) => throw new NotSupportedException();
            public UserDto Save(UserDto item) => throw new NotSupportedException();
            public void Delete(int key) => throw new NotSupportedException();
            public UserDto GetByKey(int key) => throw new NotSupportedException();
        }
    }
}
