/*
 * Enforces an OwsAuthorizationAttribute's permissions at the MVC authorization stage. The
 * attribute passes itself as the constructor argument, so the filter copies its permissions and
 * grant mode once. Setting context.Result short-circuits the request.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using VelnoLin.Fundamentals.Security.Common;
using VelnoLin.Fundamentals.Security.Common.Permissions;
using System;
using System.Linq;

namespace VelnoLin.Fundamentals.Security.AspNetCore.Authorization;

/// <summary>
/// Represents an <see cref="IAuthorizationFilter"/> that can be added to MVC filter invocation pipeline.
/// </summary>
public class OwsAuthorizationFilter : IAuthorizationFilter
{
    private readonly string[] _requiredPermissions;
    private readonly OwsPermissionGrantMode _grantMode;

    /// <summary>
    /// Takes the required permissions and the grant mode from the attribute that created the filter.
    /// </summary>
    public OwsAuthorizationFilter(OwsAuthorizationAttribute attribute)
    {
        _requiredPermissions = attribute.Permissions ?? new string[0];
        _grantMode = attribute.GrantMode;
    }

    /// <inheritdoc/>
    public void OnAuthorization(AuthorizationFilterContext context)
    {
        // A user that is not an IOwsPrincipal gets 401, while an unauthenticated principal gets
        // 403.
        var principal = context.HttpContext.User as IOwsPrincipal;
        if (principal == null)
        {
            context.Result = new UnauthorizedResult();
            return;
        }

        if (!principal.Identity.IsAuthenticated)
        {
            context.Result = new ForbidResult();
            return;
        }

        // No required permissions lets any authenticated principal through; otherwise Any over an
        // empty list would forbid.
        if (!_requiredPermissions.Any())
        {
            return;
        }

        bool hasRequiredPermissions;

        // Example: if {"read","write"} is required and only "read" is held, All forbids but Any
        // passes.
        switch (_grantMode)
        {
            case OwsPermissionGrantMode.All:
                hasRequiredPermissions = _requiredPermissions.All(principal.HasPermission);
                break;
            case OwsPermissionGrantMode.Any:
                hasRequiredPermissions = _requiredPermissions.Any(principal.HasPermission);
                break;
            default:
                throw new NotSupportedException(string.Format("Grant mode {0} is not supported", _grantMode));
        }

        // Leaving Result null lets the request continue.
        if (!hasRequiredPermissions)
        {
            context.Result = new ForbidResult();
        }
    }
}
