using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using VelnoLin.Fundamentals.Security.Common.Permissions;

namespace VelnoLin.Fundamentals.Security.AspNetCore.Authorization;

/// <summary>
/// Specifies that the class or method that this attribute is applied to requires permission.
/// </summary>
public sealed class OwsAuthorizationAttribute : TypeFilterAttribute
{
    private readonly string[] _permissions;

    /// <summary>
    /// Requires the given permissions; the filter reads them, and the grant mode, from this attribute.
    /// </summary>
    public OwsAuthorizationAttribute(params string[] permissions)
        : base(typeof(OwsAuthorizationFilter))
    {
        _permissions = permissions ?? new string[0];
        Arguments = new object[] { this };
    }

    /// <summary>
    /// Returns the field itself, not a copy, so callers must not modify the array.
    /// </summary>
    internal string[] Permissions
        => _permissions;

    /// <summary>
    /// Specifies the <see cref="OwsPermissionGrantMode"/> for this authorization attribute.
    /// </summary>
    public OwsPermissionGrantMode GrantMode { get; set; }
        = OwsPermissionGrantMode.All;
}
