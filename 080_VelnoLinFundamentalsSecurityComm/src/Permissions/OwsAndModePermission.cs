/*
 * Demands that the current principal satisfy every permission in the set by passing each one in
 * turn to the principal's AssertPermission, together with a captured caller stack frame. If there
 * is no principal, the violation goes to OwsSecurityContext.RaiseSecurityViolation, and an
 * AuthorizationException is thrown only when that returns false.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Security;
using System.Security.Permissions;

namespace VelnoLin.Fundamentals.Security.Common.Permissions
{
    /// <summary>
    /// This permission will validate that a security principal posses all
    /// specified permissions.
    /// </summary>
    sealed class OwsAndModePermission : OwsPermissionBase
    {
        public OwsAndModePermission(IEnumerable<string> permissions) : base(permissions)
        {
        }

        protected override OwsPermissionBase New(IEnumerable<string> permissions)
        {
            return new OwsAndModePermission(permissions);
        }

        public override void Demand()
        {
            // Index 2 skips Demand and its direct caller, and true asks for file and line
            // information.
            StackFrame callingFrame = new StackFrame(2, true);
            string violationReason;
            var currentPrincipal = (IOwsPrincipal)OwsSecurityContext.CurrentPrincipal;
            if (currentPrincipal != null)
            {
                // An empty permission list asserts nothing, so the demand passes for any
                // authenticated principal.
                foreach (var permission in Permissions)
                {
                    currentPrincipal.AssertPermission(permission, callingFrame);
                }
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
