/*
 * Exposes an HTTP GET lookup of a role by name, layered on the shared data-service controller base
 * for RoleDto. The role name comes from the query string and goes straight to the injected role
 * data service.
 */
using System;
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
public class RoleDataServiceController : DataServiceControllerBase<RoleDto>
{
    private readonly IRoleDataService _roleDataService;

    public RoleDataServiceController(IRoleDataService roleDataService, ILoggerService loggerService) : base(roleDataService, loggerService)
    {
        // The same service instance also goes to the base constructor, and this typed reference
        // lets the controller call role-specific methods such as the name lookup.
        _roleDataService = roleDataService ?? throw new ArgumentNullException(nameof (roleDataService));
    }

    [HttpGet]
    [ProducesResponseType(200)]
    [ProducesResponseType(500)]
    public Task<RoleDto> GetByName([FromQuery] string roleName, CancellationToken cancellationToken)
    {
        // The service task is returned without awaiting, so the response is produced when the
        // lookup finishes. With the [controller]/[action] route the path is
        // RoleDataService/GetByName?roleName=...
        return _roleDataService.TryGetUserRoleByNameAsync(roleName, cancellationToken);
    }

}
