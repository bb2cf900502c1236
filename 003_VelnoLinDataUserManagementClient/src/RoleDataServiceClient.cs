/*
 * Client for a remote role data service that adds a lookup by role name and role-specific
 * validation to the shared data service client base. The lookup sends a GET to the service's
 * GetByName path with the name as a query parameter, and its synchronous form runs the async
 * version with no cancellation.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Client;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.WebApi;

namespace VelnoLin.Data.UserManagement.Client
{
    public class RoleDataServiceClient : DataServiceClientBase<RoleDto>, IRoleDataService
    {
        private readonly string _serviceName;

        public RoleDataServiceClient(IClientConfiguration configuration, ILoggerService loggerService) : base(configuration, loggerService)
        {
            // The value returned by ServiceName becomes the first path segment of the lookup URI.
            _serviceName = "RoleDataService";
        }

        public override string ServiceName => _serviceName;

        public RoleDto TryGetUserRoleByName(string roleName)
        {
            return AsyncExtensions.CallSynchronous<string, RoleDto>(TryGetUserRoleByNameAsync, roleName, default(CancellationToken));
        }

        public async Task<RoleDto> TryGetUserRoleByNameAsync(string roleName, CancellationToken cancellationToken = default)
        {
            Assertion.NotNullOrWhiteSpace(roleName, nameof(roleName));

            var uri = ServiceName + "/GetByName";

            // AddQueryString escapes the value, so "Admin Users" yields
            // RoleDataService/GetByName?roleName=Admin%20Users.
            uri = QueryHelpers.AddQueryString(uri, nameof(roleName), roleName);

            using var request = new HttpRequestMessage(HttpMethod.Get, uri);

            // ResponseContentRead buffers the whole body before returning, so the response can be
            // disposed right after it is deserialized.
            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

            return await response.GetContentResultAsync<RoleDto>(Serializer).ConfigureAwait(false);
        }

        protected override void Validate(RoleDto role)
        {
            base.Validate(role);

            // After the base checks, a role is rejected if its name is blank or its Guid is empty.
            Assertion.NotNullOrWhiteSpace(role.RoleName, nameof(role.RoleName));
            ArgumentAssert.NotEmptyGuid(role.Guid, nameof(role.Guid));
        }
    }
}
