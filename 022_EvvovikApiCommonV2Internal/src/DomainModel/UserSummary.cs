/*
 * Immutable user snapshot for API consumers, copied from a user model at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.UserManagement.Contracts;
using Evvovik.Api.Common.V2.DomainModel;

namespace Evvovik.Api.Common.V2.Internal.DomainModel {
    internal class UserSummary : IUserSummary {
        internal UserSummary(IUserModel userModel) {
            Guid = userModel.Guid;
            Degree = userModel.Degree;
            FirstName = userModel.FirstName;
            LastName = userModel.LastName;
            FullName = userModel.FullName;
            // Roles are converted by name. Each business role value is turned into its enum member
            // name, which is then parsed as a UserRole. A role whose name has no UserRole member
            // makes this line throw.
            Roles = userModel.Roles.Select(roleNames => Enum.Parse(typeof(UserRole), Enum.GetName(roleNames.GetType(), roleNames))).Cast<UserRole>().ToList();
        }

        public Guid Guid { get; private set; }
        public string Degree { get; private set; }
        public string FirstName { get; private set; }
        public string LastName { get; private set; }
        public string FullName { get; private set; }
        public IReadOnlyCollection<UserRole> Roles { get; private set; }
    }
}
