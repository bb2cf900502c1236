using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Security.Claims;
using System.Threading;
using VelnoLin.Fundamentals.Security.Common.Permissions;

namespace VelnoLin.Fundamentals.Security.Common
{
    /// <summary>
    /// Represents the security context for an immutable assignment of application runtime (the principal).
    /// </summary>
    [SecurityCritical]
    public sealed class OwsSecurityContext
    {
        /// <summary>
        /// This is the AppDomain data slot name. There is one global principal per domain, shared
        /// by every thread.
        /// </summary>
        private const String GlobalPrincipalKey = "{ECDB2D0C-C907-481A-BC03-37D0F84CA2E2}.global.principal";

        /// <summary>
        /// The value flows into awaited continuations and tasks started from this flow. Assignments
        /// made in a child flow do not flow back to the parent.
        /// </summary>
        private static readonly AsyncLocal<OwsPrincipal> _CurrentPrincipal = new AsyncLocal<OwsPrincipal>();

        /// <summary>
        /// Occurs when a principal is assigned locally or globally.
        /// </summary>
        public static event EventHandler<OwsPrincipalAssignedEventArgs> PrincipalAssigned;

        /// <summary>
        /// Occurs when a security violation is raised.
        /// </summary>
        public static event EventHandler<SecurityViolationArgs> SecurityViolation;

        /// <summary>
        /// Gets the principal of the current execution flow, or the global principal if none is assigned.
        /// </summary>
        public static IOwsPrincipal CurrentPrincipal
        {
            get
            {
                IOwsPrincipal principal = _CurrentPrincipal.Value;
                // A local assignment always wins, and a null local value falls back to the global
                // principal.
                return principal ?? GlobalPrincipal;
            }
        }

        /// <summary>
        /// Gets the principal assigned to the current application domain.
        /// </summary>
        public static IOwsPrincipal GlobalPrincipal
        {
            get
            {
                // Yields null when the slot is empty or holds another type.
                return AppDomain.CurrentDomain.GetData(GlobalPrincipalKey) as OwsPrincipal;
            }
        }

        /// <summary>
        /// Creates a new principal from the specified identities.
        /// </summary>
        public static IOwsPrincipal CreatePrincipal(IEnumerable<IOwsIdentity> identities, IEnumerable<String> permissionClaimTypes)
        {
            // Identities not derived from OwsIdentity fail the cast with InvalidCastException once
            // they are enumerated.
            return new OwsPrincipal(identities.Cast<OwsIdentity>(), permissionClaimTypes);
        }

        /// <summary>
        /// Creates a new client identity from the specified claims.
        /// </summary>
        public static IOwsClientIdentity CreateClientIdentity(IEnumerable<Claim> claims, String authenticationType)
        {
            return new OwsClientIdentity(claims, authenticationType);
        }

        /// <summary>
        /// Assigns the principal to the current execution flow.
        /// </summary>
        /// <returns>The principal previously assigned to the current execution flow.</returns>
        public static IOwsPrincipal AssignLocal(IOwsPrincipal principal)
        {
            // The effective principal, possibly the global one, is captured for the event. Only
            // the local value is returned, so passing it back restores the prior local state, null
            // included.
            IOwsPrincipal previousPrincipal = CurrentPrincipal;
            OwsPrincipal localPrincipal = _CurrentPrincipal.Value;

            // Other IOwsPrincipal implementations throw InvalidCastException here. Null clears the
            // local assignment.
            _CurrentPrincipal.Value = (OwsPrincipal)principal;

            // Raised after the change, on the assigning thread, with a null sender.
            PrincipalAssigned?.Invoke(null, new OwsPrincipalAssignedEventArgs(principal, previousPrincipal, Thread.CurrentThread));

            return localPrincipal;
        }

        /// <summary>
        /// Assigns the principal to the current application domain.
        /// </summary>
        /// <returns>The principal previously assigned to the application domain.</returns>
        public static IOwsPrincipal AssignGlobal(IOwsPrincipal principal)
        {
            AppDomain domain = AppDomain.CurrentDomain;
            OwsPrincipal previousPrincipal = domain.GetData(GlobalPrincipalKey) as OwsPrincipal;

            // This is visible to every flow that has no local principal.
            domain.SetData(GlobalPrincipalKey, (OwsPrincipal)principal);

            PrincipalAssigned?.Invoke(null, new OwsPrincipalAssignedEventArgs(principal, previousPrincipal, domain));

            return previousPrincipal;
        }

        /// <summary>
        /// Raises the <see cref="SecurityViolation"/> event.
        /// </summary>
        /// <returns><c>true</c> if a handler marked the violation as handled.</returns>
        public static Boolean RaiseSecurityViolation(Object sender, StackFrame source = null, String reason = null)
        {
            SecurityViolationArgs args = new SecurityViolationArgs
            {
                Source = source ?? new StackFrame(1, true),
                Reason = reason,
                Handled = false
            };

            // Handlers run synchronously and share one args instance, so a later handler can reset
            // Handled.
            SecurityViolation?.Invoke(sender, args);

            return args.Handled;
        }

        /// <summary>
        /// Determines whether the principal holds the specified permissions.
        /// </summary>
        public static Boolean Validate(IOwsPrincipal principal, OwsPermissionGrantMode grantMode, String[] permissions)
        {
            if (principal == null)
                return false;

            // An empty permission list is never granted, in either mode.
            Boolean hasPermissions = permissions.Any();

            if (grantMode == OwsPermissionGrantMode.All)
                return hasPermissions && (permissions.All(principal.HasPermission) || permissions.Contains("*"));

            if (grantMode == OwsPermissionGrantMode.Any)
                return hasPermissions && (permissions.Any(principal.HasPermission) || permissions.Contains("*"));

            // Any other grant mode value throws.
            throw new NotSupportedException(String.Format("Grant mode {0} is not supported", grantMode));
        }
    }
}
