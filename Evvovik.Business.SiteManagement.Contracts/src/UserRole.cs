using System;
using VelnoLin.Tools.Types;

namespace Evvovik.Business.SiteManagement.Contracts
{
    public class UserRole : IEquatable<UserRole>
    {
        private RoleNames _roleModell;
        private bool _isSelected;


        public RoleNames RoleModel
        {
            get { return _roleModell; }
            set { _roleModell = value; }
        }


        public string RoleName
        {
            get
            {
                // The name comes from the enum value's ToString(), so it follows RoleModel.
                return RoleModel.ToString();
            }
        }


        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        public bool Equals(UserRole other)
        {
            // Equality compares only RoleName; IsSelected is ignored. A null other yields a null
            // name, so false. Equals(object) and GetHashCode are not overridden here.
            return RoleName == other?.RoleName;
        }
    }
}
