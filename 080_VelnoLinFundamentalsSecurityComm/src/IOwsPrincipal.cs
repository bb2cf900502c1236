using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Claims;
using System.Security.Principal;

namespace VelnoLin.Fundamentals.Security.Common;

/// <summary>
/// Responsible for asserting users scopes and service consumers.
/// </summary>
public interface IOwsPrincipal : IPrincipal
{
    /// <summary>
    /// Gets the identity of service consumer situationally verifying a user or asserting its own identity.
    /// </summary>
    /// <remarks>
    /// This is commonly used to verify the mutual identification of a service consumer, when accessing protected user resources.
    /// </remarks>
    new IOwsIdentity Identity { get; }
        
    /// <summary>
    /// Gets claims granted by the identity associated with this principal.
    /// </summary>
    IEnumerable<Claim> Claims { get; }

    /// <summary>
    /// Asserts whether the user principal and/or client identity has __ALL permissions__ required to call a service method.
    /// </summary>
    /// <param name="permission">Name of the required permission.</param>
    /// <returns>`true`, if required permissions provided; otherwise, `false`.</returns>
    bool HasPermission(string permission);

    /// <summary>
    /// Asserts identity with scopes. Throws an exception if verification fails.
    /// Asserts whether the user principal and/or client identity has __ALL permissions__ required to call a service method.
    /// </summary>
    /// <param name="permission">Required Permission.</param>
    /// <param name="source">Provides the location of the assert operation.</param>
    /// <exception cref="PermissionDeniedException">Thrown when provided scopes are insufficient.</exception>
    void AssertPermission(string permission, StackFrame source = null);

    /// <summary>
    /// Detects atleast one of given permissions and/or client identity having permission required to call a service method.
    /// </summary>
    /// <param name="permissions">Required permissions.</param>
    /// <param name="source">Provides the location of the assert operation.</param>
    /// <exception cref="PermissionDeniedException">Thrown when provided scopes are insufficient.</exception>
    void AssertAtLeastOnePermission(IEnumerable<string> permissions, StackFrame source = null);
}
