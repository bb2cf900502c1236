using System;
using System.Collections.Generic;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.UserManagement.Contracts
{
    /// <summary>
    /// A user of the program (doctor, nurse, administrator...).
    /// </summary>
    public interface IUserModel
    {
        Guid Guid { get; }

        /// <summary>
        /// The user's numeric key, as the data layer numbers users.
        /// </summary>
        int Key { get; }

        string Degree { get; set; }

        string FirstName { get; set; }

        string LastName { get; set; }

        /// <summary>
        /// Degree, first and last name as shown to the user.
        /// </summary>
        string FullName { get; }

        string Password { get; set; }

        /// <summary>
        /// False for a deactivated user, who can no longer be chosen.
        /// </summary>
        bool IsActive { get; set; }

        IEnumerable<RoleNames> Roles { get; set; }
    }

    /// <summary>
    /// An editable copy of a user's data, saved by <see cref="IUserManager.CreateOrUpdate"/>.
    /// </summary>
    public interface IUserEditModel
    {
        Guid Guid { get; }

        string Degree { get; set; }

        string FirstName { get; set; }

        string LastName { get; set; }

        string FullName { get; }
    }
}
