/*
 * Exposes HTTP GET queries that list users by first and last name or by role name, on top of the
 * shared data-service controller base for UserDto. Each action forwards its query-string values
 * and the request's cancellation token unchanged to the injected user data service and returns
 * that service's task.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.WebApi;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace VelnoLin.Data.UserManagement.WebApi;

[ApiController]
[Route("[controller]/[action]")]
public class UserDataServiceController : DataServiceControllerBase<UserDto>
{
    private readonly IUserDataService _userDataService;

    public UserDataServiceController(IUserDataService userDataService, ILoggerService loggerService) : base(userDataService, loggerService)
    {
        // The base receives the same instance, and this typed field reaches the user-specific
        // query methods.
        _userDataService = userDataService ?? throw new ArgumentNullException(nameof (userDataService));
    }

    /// <summary>
    /// When the flags are omitted, deleted users are left out and inactive users are kept. For
    /// example, GET UserDataService/GetByName?firstName=A&amp;lastName=B asks for active and
    /// inactive users who are not deleted. The CancellationToken is bound by the framework to the
    /// request abort signal, not read from the query.
    /// </summary>
    [HttpGet]
    [ProducesResponseType(200)]
    [ProducesResponseType(500)]
    public Task<IList<UserDto>> GetByName([FromQuery] string firstName, [FromQuery] string lastName, [FromQuery] bool includeDeleted = false, [FromQuery] bool includeInactive = true, CancellationToken cancellationToken = default)
    {
        return _userDataService.GetUsersByNameAsync(firstName, lastName, includeDeleted, includeInactive, cancellationToken);
    }

    /// <summary>
    /// This action uses the same flag defaults as GetByName, with roleName selecting the users
    /// instead of their names.
    /// </summary>
    [HttpGet]
    [ProducesResponseType(200)]
    [ProducesResponseType(500)]
    public Task<IList<UserDto>> GetByRoleName([FromQuery] string roleName, [FromQuery] bool includeDeleted = false, [FromQuery] bool includeInactive = true, CancellationToken cancellationToken = default)
    {
        return _userDataService.GetUsersByRoleNameAsync(roleName, includeDeleted, includeInactive, cancellationToken);
    }
}
