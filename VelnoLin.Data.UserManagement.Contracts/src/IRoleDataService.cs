using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts.Base;

namespace VelnoLin.Data.UserManagement.Contracts
{
    /// <summary>
    /// Stores the user roles and finds them by name.
    /// </summary>
    public interface IRoleDataService : IDataServiceBase<RoleDto>
    {
        /// <summary>
        /// The role of the given name, or null when there is none.
        /// </summary>
        RoleDto TryGetUserRoleByName(string roleName);

        Task<RoleDto> TryGetUserRoleByNameAsync(string roleName, CancellationToken cancellationToken = default);
    }
}
