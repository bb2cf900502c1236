/*
 * Sends user lookups by name or by role as HTTP GET requests to routes under this client's service
 * name, and reads each reply back as a list of users through the base class's HttpClient and
 * Serializer. Each synchronous method wraps its async counterpart with CallSynchronous, so both
 * paths share the same request building. Local functions build the query string on each call. A
 * name lookup needs at least one non-blank name, and a role lookup needs a non-blank role name.
 * Validate adds user-specific rules on top of the base class's rules.
 */
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Client;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.WebApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Data.UserManagement.Client
{
    /// <summary>IUserDataService client implementation.</summary>
    /// <seealso cref="IUserDataService"/>
    public class UserDataServiceClient : DataServiceClientBase<UserDto>, IUserDataService
    {
        /// <summary>
        /// Route prefix set once in the constructor and returned by ServiceName, which both request
        /// builders put in front of their action paths.
        /// </summary>
        private readonly string _serviceName;        

        /// <summary>
        /// Creates a new <see cref="UserDataServiceClient"/>.
        /// </summary>
        /// <param name="configuration">Configuration settings for the api client.</param>
        /// <param name="loggerService">Detailed logging service.</param>
        public UserDataServiceClient(IClientConfiguration configuration, ILoggerService loggerService)
            : base(configuration, loggerService)
        {
            _serviceName = "UserDataService";
        }

        /// <inheritdoc/>
        public override string ServiceName => _serviceName;

        /// <inheritdoc/>
        public IList<UserDto> GetUsersByName(string firstName, string lastName, bool includeDeleted = false, bool includeInactive = true)
            => new Func<CancellationToken, Task<IList<UserDto>>>(ct => GetUsersByNameAsync(firstName, lastName, includeDeleted, includeInactive, ct))
                .CallSynchronous();

        /// <inheritdoc/>
        public async Task<IList<UserDto>> GetUsersByNameAsync(string firstName, string lastName, bool includeDeleted = false, bool includeInactive = true,
            CancellationToken cancellationToken = default)
        {
            // The address is built before the request exists, so a lookup with both names blank
            // throws before any network call is made. ResponseContentRead buffers the whole body
            // before the response is returned.
            using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, CreateNameRequestAddress(firstName, lastName, includeDeleted, includeInactive)))
            using (var httpResponseMessage = await HttpClient.SendAsync(httpRequestMessage, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
            {
                return await httpResponseMessage.GetContentResultAsync<List<UserDto>>(Serializer).ConfigureAwait(false);
            }

            // Query keys come from nameof on the outer method's parameters, so they always match
            // those parameter names. For firstName "Ann" and lastName "Lee" with default flags,
            // the query carries firstName=Ann, lastName=Lee, includeDeleted=False and
            // includeInactive=True, because bool.ToString yields "True" or "False".
            string CreateNameRequestAddress(string fn, string ln, bool inclDel, bool inclInac)
            {
                // Either name on its own is enough; the exception is thrown only when both are
                // null, empty or whitespace.
                if (!string.IsNullOrWhiteSpace(fn) || !string.IsNullOrWhiteSpace(ln))
                {
                    var queryParams = new Dictionary<string, string>();
                    queryParams.AddIfNotNullOrWhitespace(nameof(firstName), fn);
                    queryParams.AddIfNotNullOrWhitespace(nameof(lastName), ln);
                    queryParams.Add(nameof(includeDeleted), inclDel.ToString());
                    queryParams.Add(nameof(includeInactive), inclInac.ToString());

                    return Microsoft.AspNetCore.WebUtilities.QueryHelpers.AddQueryString($"{ServiceName}/GetByName", queryParams);
                }
                else
                {
                    throw new OwsInvalidValueException($"{nameof(firstName)},{nameof(lastName)}", null,
                       $"{nameof(firstName)} and {nameof(lastName)} must not be null or whitespace at the same time.");
                }
            }
        }
        
        /// <inheritdoc/>
        public IList<UserDto> GetUsersByRoleName(string roleName, bool includeDeleted = false, bool includeInactive = true)
            => new Func<string, bool, bool, CancellationToken, Task<IList<UserDto>>>(GetUsersByRoleNameAsync)
            .CallSynchronous(roleName, includeDeleted, includeInactive);

        /// <inheritdoc/>
        public async Task<IList<UserDto>> GetUsersByRoleNameAsync(string roleName, bool includeDeleted = false, bool includeInactive = true,
         CancellationToken cancellationToken = default)
        {
            // Checked before the address is built, so a blank role name never reaches the server.
            Assertion.NotNullOrWhiteSpace(roleName, nameof(roleName));

            using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, CreateRoleRequestAddress(roleName, includeDeleted, includeInactive)))
            using (var httpResponseMessage = await HttpClient.SendAsync(httpRequestMessage, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
            {
                return await httpResponseMessage.GetContentResultAsync<List<UserDto>>(Serializer).ConfigureAwait(false);
            }

            // All three keys are always present here, with the role name as given. AddQueryString
            // URL-encodes each value.
            string CreateRoleRequestAddress(string rName, bool inclDel, bool inclInac)
            {
                var queryParams = new Dictionary<string, string>()
                    {
                        [nameof(roleName)] = rName,
                        [nameof(includeDeleted)] = inclDel.ToString(),
                        [nameof(includeInactive)] = inclInac.ToString()
                    };

                return Microsoft.AspNetCore.WebUtilities.QueryHelpers.AddQueryString($"{ServiceName}/GetByRoleName", queryParams);
            }
        }

        /// <inheritdoc/>
        protected override void Validate(UserDto user)
        {
            // The base class's rules run first, then the user rules. Only LastName is required
            // here; FirstName is not checked.
            base.Validate(user);

            Assertion.NotNullOrWhiteSpace(user.LastName, nameof(UserDto.LastName));
            ArgumentAssert.NotEmptyGuid(user.Guid, nameof(UserDto.Guid));

            // An empty role list is rejected with the list itself as the offending value. If Roles
            // were null, Any would throw ArgumentNullException instead.
            if (!user.Roles.Any())
            {
                throw new OwsInvalidValueException(nameof(UserDto.Roles), user.Roles, "The user must be assigned to at least one role.");
            }
        }
    }
}
