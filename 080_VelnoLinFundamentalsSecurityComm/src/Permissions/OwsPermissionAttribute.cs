using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

namespace VelnoLin.Fundamentals.Security.Common.Permissions
{
    /// <summary>
    /// This attribute determines declaratively what security permission is required
    /// to perform the function or class on which the attribute is attached.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Method,
        AllowMultiple = true,
        Inherited = false)]
    [Serializable]
    [ComVisible(true)]
    public sealed class OwsPermissionAttribute : CodeAccessSecurityAttribute
    {
        private string _permission;
        private OwsPermissionGrantMode _grantMode;

        public OwsPermissionAttribute(SecurityAction action = SecurityAction.Demand) : base(action)
        {
        }

        /// <summary>
        /// The name of the permission on which the calling principal should be evaluated against.
        /// </summary>
        public string Permission { get { return _permission; } set { _permission = value; } }

        /// <summary>
        /// A <see cref="OwsPermissionGrantMode"/> enumeration value specifying
        /// how the calling principal's permission demand should be evaluated.
        /// </summary>
        public OwsPermissionGrantMode GrantMode { get { return _grantMode; } set { _grantMode = value; } }

        public override IPermission CreatePermission()
        {
            // A missing name cannot become a permission object, so the attribute fails here
            // instead of at demand time.
            if (Permission == null)
            {
                throw new NotSupportedException("No permission set.");
            }

            // Each attribute carries one name, so All and Any behave the same for it; they differ
            // only after several attribute permissions are combined with Union.
            switch (GrantMode)
            {
                case OwsPermissionGrantMode.All:
                    return new OwsAndModePermission(new[] { Permission });
                case OwsPermissionGrantMode.Any:
                    return new OwsOrModePermission(new[] { Permission });
                default:
                    // Any enum value other than All or Any, including casts of undefined numbers,
                    // is rejected instead of silently choosing a mode.
                    throw new NotSupportedException(String.Format("Grant mode {0} is not supported", GrantMode));
            }
        }
    }
}
