/*
 * Demands that the current principal hold at least one permission in the set by passing the whole
 * list and a captured caller stack frame to the principal's AssertAtLeastOnePermission in a single
 * call. Without a principal, OwsSecurityContext.RaiseSecurityViolation decides the outcome: true
 * lets the call return, and otherwise an AuthorizationException is thrown.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Security;
using System.Security.Permissions;

namespace VelnoLin.Fundamentals.Security.Common.Permissions
{
    /// <summary>
    /// Represents a permission that demands that the current authenticated principal have,
    /// at the least, one of the specified permissions.
    /// </summary>
    sealed class OwsOrModePermission : OwsPermissionBase
    {
        public OwsOrModePermission(IEnumerable<string> permissions) : base(permissions)
        {
        }

        /// <summary>
        /// The base class's Copy, Clone, Intersect and Union build their results through this, so
        /// those results keep the any-of semantics.
        /// </summary>
        protected override OwsPermissionBase New(IEnumerable<string> permissions)
        {
            return new OwsOrModePermission(permissions);
        }

        public override void Demand()
        {
            string violationReason;
            var callingFrame = new StackFrame(2, true);
            var currentPrincial = OwsSecurityContext.CurrentPrincipal;
            if (currentPrincial != null)
            {
                currentPrincial.AssertAtLeastOnePermission(Permissions, callingFrame);
                return;
            }
            else
            {
                violationReason = "Not authenticated";
                if (OwsSecurityContext.RaiseSecurityViolation(this, callingFrame, violationReason))
                    return;
            }

            throw new AuthorizationException(violationReason);
        }
    }
}
