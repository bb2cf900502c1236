using System;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.UserManagement.Contracts
{
    public static class RoleDataServiceExtensions
    {
        /// <summary>
        /// The role of the given name; throws when there is none.
        /// </summary>
        public static RoleDto GetUserRoleByName(this IRoleDataService roleDataService, string roleName)
        {
            return roleDataService.TryGetUserRoleByName(roleName)
                   ?? throw new InvalidOperationException($"There is no role named '{roleName}'.");
        }
    }
}
