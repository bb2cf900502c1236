/*
 * Holds one or more OwsIdentity instances and decides permissions from their claims. A claim
 * grants a permission when its type is one of the configured permission claim types and its value
 * equals the permission string. HasPermission answers yes or no. The assert methods report a
 * failure through OwsSecurityContext.RaiseSecurityViolation and throw AuthorizationException only
 * when that call returns false. Authentication is checked on the primary identity before any claim
 * is inspected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Claims;
using System.Security.Principal;



namespace VelnoLin.Fundamentals.Security.Common
{
    /// <summary>
    /// Base <see cref="IOwsPrincipal"/> class.
    /// </summary>
    [Serializable]
    [System.Security.SecurityCritical]
    internal sealed class OwsPrincipal : ClaimsPrincipal, IOwsPrincipal
    {
        private String[] permissionClaimTypes;

        /// <summary>
        /// Both return null when the context holds no principal or one of another type, since they
        /// cast with as.
        /// </summary>
        public static OwsPrincipal Current { get { return OwsSecurityContext.CurrentPrincipal as OwsPrincipal; } }
        public static OwsPrincipal Global { get { return OwsSecurityContext.GlobalPrincipal as OwsPrincipal; } }

        public String[] PermissionClaimTypes
        {
            get
            {
                return permissionClaimTypes;
            }
            private set
            {
                permissionClaimTypes = value;
            }
        }
        public IOwsIdentity Identity { get { return ((OwsIdentity)base.Identity); } }

        public OwsPrincipal(IEnumerable<OwsIdentity> identities, IEnumerable<String> permissionClaimTypes)
            : base(identities)
        {
            // Copied into an array, so later changes to the passed sequence have no effect.
            PermissionClaimTypes = permissionClaimTypes.ToArray();
        }

        // Guard: Cloning implementation
        private OwsPrincipal(OwsPrincipal principal)
            : base(principal)
        {
            // The clone shares the same array instance rather than a copy.
            PermissionClaimTypes = principal.PermissionClaimTypes;
        }

        protected override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("PermissionClaimTypes", PermissionClaimTypes);
        }

        public override ClaimsPrincipal Clone()
        {
            return new OwsPrincipal(this);
        }

        public Boolean HasPermission(String permission)
        {
            if (!Identity.IsAuthenticated)
                return false;

            // Claims spans every identity of the principal, and the comparison is exact and
            // case-sensitive. For example, with types {"permission"}, a claim (permission,
            // orders.read) matches "orders.read" but not "Orders.Read".
            return Claims.
                    Where(claim => PermissionClaimTypes.Contains(claim.Type)) // with permission parsable info
                    .Any(claim => claim.Value == permission); // Guard: The claim value represents the permission (authorizations)
        }

        public void AssertPermission(String permission, StackFrame source = null)
        {
            AssertAtLeastOnePermission(new List<String> { permission }, source);
        }

        public void AssertAtLeastOnePermission(IEnumerable<String> permissions, StackFrame source = null)
        {
            if (!Identity.IsAuthenticated)
            {
                var message = "Not authenticated";

                if (!OwsSecurityContext.RaiseSecurityViolation(this, source ?? new StackFrame(1, true), message)) // Guard: Log the violation or throw an exception
                    throw new AuthorizationException(message);

                return;
            }

            // Materialized once because the list is walked again for the message and its Count.
            var _permissions = permissions.ToList();

            foreach (var permission in _permissions)
                if (HasPermission(permission))
                    return;

            // For ["a","b"] this yields "Missing 'a, b' permissions"; an empty list gives "Missing
            // '' permission".
            var _message = "Missing '" + String.Join(", ", _permissions) + "' permission" + (_permissions.Count > 1 ? "s" : String.Empty);

            if (!OwsSecurityContext.RaiseSecurityViolation(this, source ?? new StackFrame(1, true), _message)) // Guard: Log the violation or throw an exception
                throw new AuthorizationException(_message);
        }
    }
}
