using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Permissions;

namespace VelnoLin.Fundamentals.Security.Common.Permissions
{
    /// <summary>
    /// Subclasses decide how the list is evaluated in Demand; this base keeps the list and builds
    /// every copy, intersection and union through New so the mode is preserved.
    /// </summary>
    abstract class OwsPermissionBase : IPermission, ISecurityEncodable, ICloneable
    {
        private IEnumerable<string> _permissions;

        protected OwsPermissionBase(IEnumerable<string> permissions)
        {
            _permissions = permissions;
        }

        /// <summary>
        /// A read-only array of permissions under demand.
        /// </summary>
        protected internal IEnumerable<string> Permissions
        {
            get
            {
                return _permissions;
            }
        }

        /// <summary>
        /// Contracts the object defining the permission to construct an XML
        /// encoded representation of the security object, including any data
        /// germane to the state of the object.
        /// </summary>
        /// <returns>
        /// An XML-encoded security object encoded from the current.
        /// </returns>
        public SecurityElement ToXml()
        {
            var element = new SecurityElement("IPermission");
            // Double quotes are swapped for single quotes so the type name cannot end the XML
            // attribute value early.
            element.AddAttribute("class", GetType().AssemblyQualifiedName.Replace('"', '\''));
            element.AddAttribute("version", "1");
            // Names are joined with commas and FromXml splits on commas, so a permission name
            // containing a comma would be split into two on the way back.
            element.AddAttribute("permissions", String.Join(",", _permissions));
            return element;
        }

        /// <summary>
        /// Configures the state of the permission instance to
        /// correspond to the security encoding.
        /// </summary>
        /// <param name="element">
        /// A <see cref="SecurityElement"/> containing a permission
        /// previously encoded by <see cref="ToXml"/>.
        /// </param>
        public void FromXml(SecurityElement element)
        {
            // A missing attribute leaves the list null, and Demand, ToXml and the set operations
            // then fail on it.
            _permissions = element.Attribute("permissions")?.Split(',');
        }

        /// <summary>
        /// Creates and returns an identical copy of the current permission.
        /// </summary>
        /// <returns>
        /// A copy of the current permission.
        /// </returns>
        public IPermission Copy()
        {
            // New is called so the copy keeps the concrete subclass and its All or Any behavior.
            return New(_permissions);
        }

        protected abstract OwsPermissionBase New(IEnumerable<string> permissions);

        /// <summary>
        /// Determines whether the current permission and target have
        /// common intersections.
        /// </summary>
        /// <returns>
        /// A <see cref="IPermission"/> reference that represents the intersection
        /// of the current permission with target, or a null reference if the
        /// intersection is empty.
        /// </returns>
        /// <param name="target">
        /// A <see cref="IPermission"/> to compare to the current permission.
        /// </param>
        public IPermission Intersect(IPermission target)
        {
            if (target == null)
            {
                return null;
            }

            // Only permissions of the same concrete type can be combined, since an All list and an
            // Any list mean different things.
            if (target.GetType() != GetType())
            {
                throw new AuthorizationException("Wrong permission type");
            }

            var targetPermission = (OwsPermissionBase)target;
            // ToArray takes a snapshot so the result no longer depends on either source sequence.
            // For example, {a,b} intersected with {b,c} gives {b}.
            return New(_permissions.Intersect(targetPermission._permissions).ToArray());
        }

        /// <summary>
        /// Determines whether every permission of the current one is also in the target; an
        /// empty current permission is a subset of anything, including null.
        /// </summary>
        public bool IsSubsetOf(IPermission target)
        {
            if (target == null)
            {
                return !_permissions.Any();
            }

            if (target.GetType() != GetType())
            {
                throw new AuthorizationException("Wrong permission type");
            }

            var targetPermission = (OwsPermissionBase)target;
            return _permissions.All(permission => targetPermission._permissions.Contains(permission));
        }

        /// <summary>
        /// Throws a <see cref="AuthorizationException"/> if requirements of this permission are not met.
        /// </summary>
        public abstract void Demand();

        /// <summary>
        /// Produces a strict union of permissions between the current and target objects.
        /// </summary>
        public IPermission Union(IPermission target)
        {
            if (target == null)
            {
                // Returning this instead of a copy means the caller shares the instance.
                return this;
            }
            else if (target.GetType() != GetType())
            {
                throw new AuthorizationException("Wrong permission type");
            }

            var targetPermission = (OwsPermissionBase)target;
            // LINQ Union drops duplicates, so {a,b} with {b,c} gives {a,b,c}.
            return New(_permissions.Union(targetPermission._permissions).ToArray());
        }

        public object Clone()
        {
            return New(_permissions);
        }
    }
}
