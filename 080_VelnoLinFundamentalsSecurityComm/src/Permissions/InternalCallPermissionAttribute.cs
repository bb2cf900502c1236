using System;
using System.Diagnostics;
using System.Reflection;
using System.Security;
using System.Security.Permissions;

namespace VelnoLin.Fundamentals.Security.Common.Permissions
{
    /// <summary>
    /// Requires that a method invocation originate from within this assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Class)]
    internal sealed class InternalCallPermissionAttribute : CodeAccessSecurityAttribute
    {
        /// <summary>
        /// Creates a new <see cref="InternalCallPermissionAttribute"/> instance.
        /// </summary>
        /// <param name="action">
        /// The <see cref="SecurityAction"/> to enforce when the permission is demanded.
        /// </param>
        public InternalCallPermissionAttribute(SecurityAction action = SecurityAction.Demand) : base(action)
        {
        }

        /// <inheritdoc />
        public override IPermission CreatePermission()
        {
            // There is no state to configure, so each demand gets a fresh instance.
            return new InternalCallPermission();
        }


        /// <summary>
        /// True only when the method's declaring type lives in this assembly. A null method, or one
        /// with no declaring type, yields a null assembly and so fails.
        /// </summary>
        internal static Boolean Validate(MethodBase method)
        {
            Assembly callingAssembly = method == null ? null : method.DeclaringType?.Assembly;

            return callingAssembly == typeof(InternalCallPermission).Assembly;
        }

        /// <summary>
        /// This type carries no state; instances are created only by the attribute or by Copy.
        /// </summary>
        private sealed class InternalCallPermission : IPermission, ISecurityEncodable
        {
            /// <inheritdoc />
            public void FromXml(SecurityElement e)
            {
            }

            /// <inheritdoc />
            public SecurityElement ToXml()
            {
                SecurityElement e = new SecurityElement("IPermission");

                // SecurityElement rejects attribute values that contain double quotes, so they are
                // swapped for single quotes to keep AddAttribute from throwing.
                e.AddAttribute("class", GetType().AssemblyQualifiedName.Replace('"', '\''));
                e.AddAttribute("version", "1");

                return e;
            }

            /// <inheritdoc />
            public IPermission Copy()
            {
                // There is no state to copy, so a new instance is equivalent.
                return new InternalCallPermission();
            }

            /// <inheritdoc />
            public void Demand()
            {
                // Because this method is invoked as part of a security check,
                // the calling method will be the 4th stack frame.
                StackFrame stack = new StackFrame(3, true);

                // If we don't have a method, we can't verify the
                // caller, so throw an exception, just in case.
                if (!stack.HasMethod())
                    throw new InvalidOperationException();

                // If the assembly of the calling method doesn't match,
                // then throw an exception to abort the security check.
                if (!Validate(stack.GetMethod()))
                    throw new InvalidOperationException();
            }

            /// <inheritdoc />
            public IPermission Intersect(IPermission target)
            {
                return target;
            }

            /// <inheritdoc />
            public Boolean IsSubsetOf(IPermission target)
            {
                return true;
            }

            /// <inheritdoc />
            public IPermission Union(IPermission target)
            {
                return target;
            }
        }
    }
}
