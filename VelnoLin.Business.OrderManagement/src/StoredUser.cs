using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.OrderManagement
{
    /// <summary>
    /// A user as stored with an order (indicating doctor, radiology technician), for when no user
    /// manager knows the user.
    /// </summary>
    internal sealed class StoredUser : IUserModel
    {
        public StoredUser(UserDto user)
        {
            if (user == null) throw new ArgumentNullException(nameof(user));

            Guid = user.Guid;
            Key = user.Key;
            Degree = user.Degree;
            FirstName = user.FirstName;
            LastName = user.LastName;
            Password = user.Password;
            IsActive = user.IsActive;
            // Role names are parsed ignoring case. A null role, a null name or a name that is no
            // RoleNames value is dropped instead of failing the user.
            Roles = (user.Roles ?? Enumerable.Empty<RoleDto>())
                .Select(role => Enum.TryParse(role?.RoleName, true, out RoleNames name) ? (RoleNames?)name : null)
                .Where(name => name.HasValue)
                .Select(name => name.Value)
                .ToList();
        }

        public Guid Guid { get; }

        public int Key { get; }

        public string Degree { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// Blank parts are left out, so a user without a degree gets "First Last" with no leading
        /// space. A user with all parts blank gets an empty string.
        /// </summary>
        public string FullName => string.Join(" ", new[] { Degree, FirstName, LastName }.Where(part => !string.IsNullOrWhiteSpace(part)));

        public string Password { get; set; }

        public bool IsActive { get; set; }

        public IEnumerable<RoleNames> Roles { get; set; }
    }
}
