/*
 * Maps each grant mode to the permission names required under it, and checks a principal against
 * that map. Sets are built from explicit lists, by merging other sets, or by collecting
 * OwsPermissionAttribute markers from methods. Validate passes each mode's list to
 * OwsSecurityContext.Validate and requires every mode to pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelnoLin.Fundamentals.Security.Common.Permissions
{
    /// <summary>
    /// A dictionary of permissions required for access.
    /// </summary>
    public class OwsPermissionSet : Dictionary<OwsPermissionGrantMode, IEnumerable<string>>
    {
        public OwsPermissionSet() { }

        public OwsPermissionSet(OwsPermissionGrantMode grantMode, params string[] permissions) => Add(grantMode, permissions);

        /// <summary>
        /// Without an explicit mode, the permissions are filed under OwsPermissionGrantMode.All.
        /// </summary>
        public OwsPermissionSet(params string[] permissions) => Add(OwsPermissionGrantMode.All, permissions);

        public OwsPermissionSet(params OwsPermissionSet[] sets)
        {
            foreach(var set in sets)
            {
                foreach (var grantMode in set.Keys)
                {
                    if (!ContainsKey(grantMode))
                    {
                        // The first set to supply a mode has its sequence stored as-is, not
                        // copied.
                        Add(grantMode, set[grantMode]);
                        continue;
                    }

                    // Later sets append to an existing mode without duplicates; for example,
                    // All:[a,b] merged with All:[b,c] yields All:[a,b,c].
                    this[grantMode] = this[grantMode].Concat(set[grantMode]).Distinct();
                }
            }
        }

        /// <summary>
        /// Validate permission access.
        /// </summary>
        /// <returns></returns>
        public bool Validate() => Validate(OwsSecurityContext.CurrentPrincipal);

        /// <summary>
        /// Validate permission access.
        /// </summary>
        /// <param name="principal"></param>
        /// <returns></returns>
        public bool Validate(IOwsPrincipal principal)
        {
            // A missing principal is denied without consulting the security context.
            if (principal == null)
                return false;

            // An empty set denies access instead of granting it.
            if (Count == 0)
                return false;

            bool isGranted = true;
            foreach (var grant in this)
            {
                // Each mode is checked separately with its own permission array, so a set holding
                // two modes needs both checks to succeed.
                isGranted = OwsSecurityContext.Validate(principal, grant.Key, grant.Value.ToArray());

                // Stops at the first failing mode, so the result is true only when every mode
                // passed.
                if(!isGranted)
                    break;
            }

            return isGranted;
        }

        public static OwsPermissionSet From(Delegate @delegate, bool nullIfEmpty = false)
        {
            // Every delegate in a multicast invocation list contributes its method's attributes,
            // so combined delegates require the union of their permissions.
            var calls = @delegate.GetInvocationList().Select(item => item.Method);
            var permissionSet = new OwsPermissionSet();

            foreach (var call in calls)
            {
                var attributes = call.GetCustomAttributes<OwsPermissionAttribute>(true);

                foreach (var attr in attributes)
                {
                    if (!permissionSet.ContainsKey(attr.GrantMode))
                    {
                        permissionSet.Add(attr.GrantMode, new List<string> { attr.Permission });
                        continue;
                    }

                    // Repeated permissions within a mode are skipped; the cast below works because
                    // this method created each list itself.
                    if (permissionSet[attr.GrantMode].Contains(attr.Permission))
                        continue;

                    ((List<string>)permissionSet[attr.GrantMode]).Add(attr.Permission);
                }
            }

            // The non-short-circuit & still yields null only when the set is empty and nullIfEmpty
            // is true.
            return permissionSet.Count == 0 & nullIfEmpty ? null : permissionSet;
        }

        public static OwsPermissionSet From(MethodInfo method, bool nullIfEmpty = false)
        {
            var permissionSet = new OwsPermissionSet();

            foreach (var attr in method.GetCustomAttributes<OwsPermissionAttribute>(true))
            {
                if (!permissionSet.ContainsKey(attr.GrantMode))
                {
                    permissionSet.Add(attr.GrantMode, new List<string> { attr.Permission });
                    continue;
                }

                if (permissionSet[attr.GrantMode].Contains(attr.Permission))
                    continue;

                ((List<string>)permissionSet[attr.GrantMode]).Add(attr.Permission);
            }

            // Same empty-set rule as the delegate overload, applied to a single method's
            // attributes.
            return permissionSet.Count == 0 & nullIfEmpty ? null : permissionSet;
        }
    }
}
