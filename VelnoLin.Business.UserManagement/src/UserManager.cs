using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts.Events;
using VelnoLin.Data.Dto;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.UserManagement
{
    /// <summary>
    /// The users of the program, kept by the user and role data services. Deleted users are not listed; a user
    /// is only found by its Guid once deleted, so records that name it (the attending doctor of a patient) can
    /// still be read. After users were saved or deleted the <see cref="UserListChangedEvent"/> is published.
    /// </summary>
    public class UserManager : IUserManager
    {
        private readonly Func<IUserDataService> _userDataService;
        private readonly Func<IRoleDataService> _roleDataService;
        private readonly IOwsEventAggregator _eventAggregator;

        public UserManager(IUserDataService userDataService, IRoleDataService roleDataService, IOwsEventAggregator eventAggregator)
            : this(() => userDataService, () => roleDataService, eventAggregator)
        {
        }

        /// <summary>
        /// The data services are taken when first used (they are registered by the data layer's configurations,
        /// which may run after this one).
        /// </summary>
        internal UserManager(Func<IUserDataService> userDataService, Func<IRoleDataService> roleDataService, IOwsEventAggregator eventAggregator)
        {
            _userDataService = userDataService ?? throw new ArgumentNullException(nameof(userDataService));
            _roleDataService = roleDataService ?? throw new ArgumentNullException(nameof(roleDataService));
            _eventAggregator = eventAggregator;
        }

        private IUserDataService UserData => _userDataService() ?? throw new InvalidOperationException("No user data service is available.");

        private IRoleDataService RoleData => _roleDataService() ?? throw new InvalidOperationException("No role data service is available.");

        public IUserModel CreateUserModel()
        {
            return new UserModel();
        }

        public IUserModel GetUserModel(Guid userGuid)
        {
            if (userGuid == Guid.Empty)
            {
                return null;
            }

            var user = UserData.GetByGuid(userGuid);
            return user != null ? new UserModel(user) : null;
        }

        public IEnumerable<IUserModel> GetAllUsers()
        {
            // Page size 0: all records in one answer.
            return ToModels(UserData.GetAll(0, 0));
        }

        public IEnumerable<IUserModel> GetAllVisibleUsers()
        {
            return GetAllUsers().Cast<UserModel>().Where(user => user.IsVisible).ToList();
        }

        public IEnumerable<IUserModel> GetActiveUserModelsByRoleName(RoleNames roleName)
        {
            return ToActiveModels(UserData.GetUsersByRoleName(roleName.ToString(), false, false));
        }

        public async Task<IEnumerable<IUserModel>> GetActiveUserModelsByRoleNameAsync(RoleNames roleName, CancellationToken cancellationToken = default)
        {
            var users = await UserData.GetUsersByRoleNameAsync(roleName.ToString(), false, false, cancellationToken).ConfigureAwait(false);
            return ToActiveModels(users);
        }

        public async Task<IUserModel> FetchAdministratorUserAsync(CancellationToken cancellationToken = default)
        {
            var administrators = await GetActiveUserModelsByRoleNameAsync(RoleNames.Admin, cancellationToken).ConfigureAwait(false);
            return administrators.FirstOrDefault();
        }

        /// <summary>
        /// Stores the user's data and roles; a user not stored yet is created and its model gets the new key.
        /// </summary>
        public void Save(IUserModel userModel)
        {
            if (userModel == null) throw new ArgumentNullException(nameof(userModel));

            var user = ToStoredState(userModel);
            user.Degree = userModel.Degree;
            user.FirstName = userModel.FirstName;
            user.LastName = userModel.LastName;
            user.Password = userModel.Password;
            user.IsActive = userModel.IsActive;
            user.Roles = ToRoles(userModel.Roles);

            var saved = UserData.Save(user) ?? user;
            if (userModel is UserModel model)
            {
                model.Key = saved.Key;
            }

            PublishUserListChanged();
        }

        /// <summary>
        /// Deletes the stored user; a user never stored is left as it is.
        /// </summary>
        public void Delete(IUserModel userModel)
        {
            if (userModel == null) throw new ArgumentNullException(nameof(userModel));

            var key = userModel.Key;
            if (key <= 0)
            {
                return;
            }

            UserData.Delete(key);
            PublishUserListChanged();
        }

        public IUserEditModel GetEditModel(IUserModel userModel)
        {
            if (userModel == null)
            {
                return null;
            }

            return new UserEditModel(userModel.Guid, userModel.Degree, userModel.FirstName, userModel.LastName, false, userModel.Roles);
        }

        /// <summary>
        /// The stored user (not deleted) of the same first and last name (case ignored, an active one and one of
        /// the same degree first) takes the imported degree if one is given; else a new doctor of the imported
        /// name, not stored before <see cref="CreateOrUpdate"/>.
        /// </summary>
        public IUserEditModel GetOrCreateFromImportInfo(UserImportInfo userImportInfo)
        {
            var degree = userImportInfo.Degree?.Trim();
            var firstName = userImportInfo.FirstName?.Trim();
            var lastName = userImportInfo.LastName?.Trim();

            UserDto match = null;
            // The data service looks up by at least one name; without a name there is nobody to match.
            if (!string.IsNullOrEmpty(firstName) || !string.IsNullOrEmpty(lastName))
            {
                match = (UserData.GetUsersByName(firstName, lastName, false, true) ?? Enumerable.Empty<UserDto>())
                    .Where(user => user != null && !user.IsDeleted && IsSameName(user.FirstName, firstName) && IsSameName(user.LastName, lastName))
                    .OrderByDescending(user => user.IsActive)
                    .ThenByDescending(user => IsSameName(user.Degree, degree))
                    .FirstOrDefault();
            }

            if (match != null)
            {
                return new UserEditModel(match.Guid, string.IsNullOrEmpty(degree) ? match.Degree : degree, match.FirstName, match.LastName, false, UserModel.ToRoleNames(match.Roles));
            }

            return new UserEditModel(Guid.NewGuid(), degree ?? string.Empty, firstName ?? string.Empty, lastName ?? string.Empty, true, new[] { RoleNames.Doctor });
        }

        /// <summary>
        /// Writes the edited name to the stored user of the Guid, or creates the user (active, shown in the user
        /// settings, with the roles the edit model was built with).
        /// </summary>
        public IUserModel CreateOrUpdate(IUserEditModel userEditModel)
        {
            if (userEditModel == null) throw new ArgumentNullException(nameof(userEditModel));

            var editModel = userEditModel as UserEditModel;
            var user = editModel?.IsNew == true || userEditModel.Guid == Guid.Empty ? null : UserData.GetByGuid(userEditModel.Guid);
            if (user == null)
            {
                user = new UserDto
                {
                    Guid = userEditModel.Guid != Guid.Empty ? userEditModel.Guid : Guid.NewGuid(),
                    IsActive = true,
                    IsVisible = true,
                    Roles = ToRoles(editModel?.RolesOfNewUser ?? new[] { RoleNames.Doctor })
                };
            }

            user.Degree = userEditModel.Degree;
            user.FirstName = userEditModel.FirstName;
            user.LastName = userEditModel.LastName;

            var saved = UserData.Save(user) ?? user;
            PublishUserListChanged();
            return new UserModel(saved);
        }

        /// <summary>
        /// The stored record of the user with what the model does not carry (key, visibility, deletion); a new
        /// record for a user not stored yet.
        /// </summary>
        private UserDto ToStoredState(IUserModel userModel)
        {
            if (userModel is UserModel model)
            {
                return new UserDto
                {
                    Key = model.Key,
                    Guid = model.Guid,
                    IsVisible = model.IsVisible,
                    IsDeleted = model.IsDeleted,
                    DeletionDate = model.DeletionDate
                };
            }

            var stored = userModel.Key > 0 ? UserData.GetByKey(userModel.Key) : null;
            return stored ?? new UserDto { Guid = userModel.Guid != Guid.Empty ? userModel.Guid : Guid.NewGuid(), IsVisible = true };
        }

        /// <summary>
        /// The stored roles of the names; a name no role is stored under throws.
        /// </summary>
        private List<RoleDto> ToRoles(IEnumerable<RoleNames> roleNames)
        {
            return (roleNames ?? Enumerable.Empty<RoleNames>())
                .Distinct()
                .Select(roleName => RoleData.GetUserRoleByName(roleName.ToString()))
                .ToList();
        }

        private static List<IUserModel> ToModels(IEnumerable<UserDto> users)
        {
            return (users ?? Enumerable.Empty<UserDto>())
                .Where(user => user != null && !user.IsDeleted)
                .Select(user => (IUserModel)new UserModel(user))
                .ToList();
        }

        private static IEnumerable<IUserModel> ToActiveModels(IEnumerable<UserDto> users)
        {
            return ToModels(users).Where(user => user.IsActive).ToList();
        }

        private static bool IsSameName(string storedName, string name)
        {
            return string.Equals(storedName?.Trim() ?? string.Empty, name ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        private void PublishUserListChanged()
        {
            _eventAggregator?.GetEvent<UserListChangedEvent>().Publish(new UserListChangedEventArgs());
        }
    }
}
