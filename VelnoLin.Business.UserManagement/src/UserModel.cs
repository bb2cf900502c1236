using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.UserManagement
{
    /// <summary>
    /// A user as the user manager hands it out: the user's data read from the data layer (or of a new user not
    /// stored yet, <see cref="Key"/> 0). Changes stay in the model until <see cref="IUserManager.Save"/>.
    /// </summary>
    internal sealed class UserModel : IUserModel
    {
        /// <summary>
        /// A new user: a new Guid, active, shown in the user settings, no roles, empty names (the user settings
        /// trim the name parts before saving, so they are never null).
        /// </summary>
        public UserModel()
        {
            Guid = Guid.NewGuid();
            Degree = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            IsActive = true;
            IsVisible = true;
            Roles = new List<RoleNames>();
        }

        public UserModel(UserDto user)
        {
            if (user == null) throw new ArgumentNullException(nameof(user));

            Guid = user.Guid;
            Key = user.Key;
            Degree = user.Degree;
            FirstName = user.FirstName;
            LastName = user.LastName;
            Password = user.Password;
            IsActive = user.IsActive;
            IsVisible = user.IsVisible;
            IsDeleted = user.IsDeleted;
            DeletionDate = user.DeletionDate;
            Roles = ToRoleNames(user.Roles);
        }

        public Guid Guid { get; }

        public int Key { get; internal set; }

        public string Degree { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string FullName => JoinName(Degree, FirstName, LastName);

        public string Password { get; set; }

        public bool IsActive { get; set; }

        public IEnumerable<RoleNames> Roles { get; set; }

        /// <summary>
        /// False for the program's internal users, which the user settings do not show.
        /// </summary>
        internal bool IsVisible { get; }

        internal bool IsDeleted { get; }

        internal DateTime? DeletionDate { get; }

        /// <summary>
        /// The parts that are not blank, joined by one space ("Dr. Ann Lee").
        /// </summary>
        internal static string JoinName(string degree, string firstName, string lastName)
        {
            return string.Join(" ", new[] { degree, firstName, lastName }.Where(part => !string.IsNullOrWhiteSpace(part)).Select(part => part.Trim()));
        }

        /// <summary>
        /// The roles whose stored names are <see cref="RoleNames"/> names (the names are stored as they are
        /// written in the enumeration); other roles are left out.
        /// </summary>
        internal static List<RoleNames> ToRoleNames(IEnumerable<RoleDto> roles)
        {
            return (roles ?? Enumerable.Empty<RoleDto>())
                .Select(role => Enum.TryParse(role?.RoleName, true, out RoleNames name) ? (RoleNames?)name : null)
                .Where(name => name.HasValue)
                .Select(name => name.Value)
                .Distinct()
                .ToList();
        }
    }
}
