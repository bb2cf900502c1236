using System;
using System.Collections.Generic;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.UserManagement
{
    /// <summary>
    /// An editable copy of a user's name, taken from a stored user or built for a new one (an imported doctor);
    /// <see cref="IUserManager.CreateOrUpdate"/> writes it back.
    /// </summary>
    internal sealed class UserEditModel : IUserEditModel
    {
        public UserEditModel(Guid guid, string degree, string firstName, string lastName, bool isNew, IEnumerable<RoleNames> rolesOfNewUser)
        {
            Guid = guid;
            IsNew = isNew;
            Degree = degree;
            FirstName = firstName;
            LastName = lastName;
            RolesOfNewUser = rolesOfNewUser;
        }

        public Guid Guid { get; }

        public string Degree { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string FullName => UserModel.JoinName(Degree, FirstName, LastName);

        /// <summary>
        /// True if the user is known not to be stored yet (built from import data).
        /// </summary>
        internal bool IsNew { get; }

        /// <summary>
        /// The roles the user gets when saving creates it; a stored user keeps its roles.
        /// </summary>
        internal IEnumerable<RoleNames> RolesOfNewUser { get; }
    }
}
