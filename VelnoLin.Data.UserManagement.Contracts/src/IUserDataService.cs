using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts.Base;

namespace VelnoLin.Data.UserManagement.Contracts
{
    /// <summary>
    /// Stores the users and finds them by name or role.
    /// </summary>
    public interface IUserDataService : IDataServiceBase<UserDto>
    {
        IList<UserDto> GetUsersByName(string firstName, string lastName, bool includeDeleted = false, bool includeInactive = true);

        /// <summary>
        /// The users with the given first and/or last name; deleted users only when asked for,
        /// inactive ones unless excluded.
        /// </summary>
        Task<IList<UserDto>> GetUsersByNameAsync(string firstName, string lastName, bool includeDeleted = false, bool includeInactive = true, CancellationToken cancellationToken = default);

        IList<UserDto> GetUsersByRoleName(string roleName, bool includeDeleted = false, bool includeInactive = true);

        /// <summary>
        /// The users holding the role of the given name.
        /// </summary>
        Task<IList<UserDto>> GetUsersByRoleNameAsync(string roleName, bool includeDeleted = false, bool includeInactive = true, CancellationToken cancellationToken = default);
    }
}
