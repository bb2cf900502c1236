using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.UserManagement.Contracts
{
    /// <summary>
    /// Creates, finds, saves and deletes the users.
    /// </summary>
    public interface IUserManager
    {
        IUserModel CreateUserModel();

        /// <summary>
        /// The user of the Guid, or null.
        /// </summary>
        IUserModel GetUserModel(Guid userGuid);

        IEnumerable<IUserModel> GetAllUsers();

        /// <summary>
        /// The users shown in the user settings (all but the program's internal ones).
        /// </summary>
        IEnumerable<IUserModel> GetAllVisibleUsers();

        /// <summary>
        /// The active users that have the role.
        /// </summary>
        IEnumerable<IUserModel> GetActiveUserModelsByRoleName(RoleNames roleName);

        Task<IEnumerable<IUserModel>> GetActiveUserModelsByRoleNameAsync(RoleNames roleName, CancellationToken cancellationToken = default);

        /// <summary>
        /// The first active administrator, or null.
        /// </summary>
        Task<IUserModel> FetchAdministratorUserAsync(CancellationToken cancellationToken = default);

        void Save(IUserModel userModel);

        void Delete(IUserModel userModel);

        IUserEditModel GetEditModel(IUserModel userModel);

        /// <summary>
        /// An edit model of the user matching the import info, or of a new user built from it.
        /// </summary>
        IUserEditModel GetOrCreateFromImportInfo(UserImportInfo userImportInfo);

        /// <summary>
        /// Saves the edited user, creating it if it is new; returns the saved user.
        /// </summary>
        IUserModel CreateOrUpdate(IUserEditModel userEditModel);
    }
}
