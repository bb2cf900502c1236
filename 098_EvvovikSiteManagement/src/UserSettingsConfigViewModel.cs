/*
 * A WPF view model for editing a site's user list. It copies users from a settings model, tracks
 * one selected user, exposes that user's fields for binding, and moves roles between an assigned
 * list and an available list. Assigning Model rebuilds UserList, and on first load selects a user;
 * each selection rebuilds the role lists, subscribes to the user's PropertyChanged, attaches a
 * user model if none exists and decides whether the user may be inactivated. Edits mark
 * Model.Content modified and rerun ValidateSelectedUser, whose message in GlobalErrorString also
 * enables or disables the show-active toggle. Model must be set before SelectedUser or any command
 * is used, since both dereference it.
 */
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.SiteManagement.Resources.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions;
using Evvovik.Business.SiteManagement.Contracts;

namespace Evvovik.SiteManagement
{
    /// <summary>
    /// Viewmodel for managing user settings
    /// </summary>
    public class UserSettingsConfigViewModel : ViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// Used here only to create new user models, for added users and for selected users that
        /// have none.
        /// </summary>
        private readonly IUserManager _userManager;
        /// <summary>
        /// Backing store for UserList; InitUserList replaces it with a new collection on every
        /// Model assignment.
        /// </summary>
        private ObservableCollection<UserConfigurationItem> _userConfigurationOptions;
        /// <summary>
        /// True until the first InitUserList, so only the first load selects a user automatically.
        /// </summary>
        private bool _listFirstLoaded;
        private bool _isEditEnabled;
        /// <summary>
        /// Snapshot of Content.IsModified taken by AddUser, so CancelAddUser can put the flag back.
        /// </summary>
        private bool _isModifiedBeforeAdd;
        private UserSettingsConfigModel _model;
        private UserRole _selectedRoleFromAssignedRoles;
        private IOwsUICommand _addUserCommand;
        private IOwsUICommand _removeUserCommand;
        private IOwsUICommand _addRoleCommand;
        private IOwsUICommand _addAllRolesCommand;
        private IOwsUICommand _removeRoleCommand;
        private IOwsUICommand _removeAllRolesCommand;
        private string _globalErrorString;
        private string _globalInfoString;
        /// <summary>
        /// The item created by the last AddUser; ChangeSelectedUser clears it once a different user
        /// is selected.
        /// </summary>
        private UserConfigurationItem _newUser;
        private bool _canBeCanceled;
        private OwsUICommand _cancelAddUserCommand;
        private bool _showOnlyActiveUsers;
        private bool _isShowActiveToggleEnabled;
        private bool _isDefaultOnAllStationsEnabled;
        /// <summary>
        /// Both role lists are created once and then only cleared and refilled, so views bound to
        /// them stay attached to the same instances.
        /// </summary>
        private readonly ObservableCollection<UserRole> availableRoles;
        private readonly ObservableCollection<UserRole> assignedRoles;
        private UserRole selectedRoleFromAllRoles;
        private readonly string error = string.Empty;

        /// <summary>
        /// Creates a new instance of <see cref="UserSettingsConfigViewModel"/>
        /// </summary>
        /// <param name="userManager"> current userManager</param>
        public UserSettingsConfigViewModel(IUserManager userManager)
        {
            _userManager = userManager;
            _listFirstLoaded = true;
            availableRoles = new ObservableCollection<UserRole>();
            assignedRoles = new ObservableCollection<UserRole>();
            _isModifiedBeforeAdd = false;
            _isShowActiveToggleEnabled = true;
            // The filter starts enabled, but SetViewFilterToViewActiveUsers does nothing until a
            // Model exists, so it first takes effect in InitUserList.
            _showOnlyActiveUsers = true;
        }

        #region Properties

        #region Commands

        /// <summary>
        /// Gets the AddRoleCommand
        /// </summary>
        public IOwsUICommand AddRoleCommand => _addRoleCommand ?? (_addRoleCommand = new OwsUICommand(AddRole, CanAddRole));

        /// <summary>
        /// Gets the AddAllRolesCommand
        /// </summary>
        public IOwsUICommand AddAllRolesCommand => _addAllRolesCommand ?? (_addAllRolesCommand = new OwsUICommand(AddAllRoles, CanAddAllRoles));

        /// <summary>
        /// Gets the AddUserCommannd
        /// </summary>
        public IOwsUICommand AddUserCommand => _addUserCommand ?? (_addUserCommand = new OwsUICommand(AddUser, CanAddUser));

        /// <summary>
        /// Gets the CancelAddUserCommand
        /// </summary>
        public IOwsUICommand CancelAddUserCommand => _cancelAddUserCommand ?? (_cancelAddUserCommand = new OwsUICommand(CancelAddUser, CanCancelAddUser));
        /// <summary>
        /// Gets the RemoveUserCommand
        /// </summary>
        public IOwsUICommand RemoveUserCommand => _removeUserCommand ?? (_removeUserCommand = new OwsUICommand(RemoveSelectedUser, CanRemoveUser));

        /// <summary>
        /// Gets the RemoveRoleCommand
        /// </summary>
        public IOwsUICommand RemoveRoleCommand => _removeRoleCommand ?? (_removeRoleCommand = new OwsUICommand(RemoveRole, CanRemoveRole));

        /// <summary>
        /// Gets the RemoveAllRolesCommand
        /// </summary>
        public IOwsUICommand RemoveAllRolesCommand => _removeAllRolesCommand ?? (_removeAllRolesCommand = new OwsUICommand(RemoveAllRoles, CanRemoveAllRoles));

        /// <summary>
        /// Gets the available roles which the user don't have
        /// </summary>
        public ObservableCollection<UserRole> AvailableRoles => availableRoles;

        /// <summary>
        /// Gets the assigned roles which the user have
        /// </summary>
        public ObservableCollection<UserRole> AssignedRoles => assignedRoles;

        /// <summary>
        /// Get the selected role from roles which the user don't have
        /// </summary>
        public UserRole SelectedRoleFromAllRoles
        {
            // Plain field with no change notification; CanAddRole and AddRole read it when the
            // command is queried or run.
            get => selectedRoleFromAllRoles;
            set => selectedRoleFromAllRoles = value;
        }

        #endregion

        /// <summary>
        /// Gets ICollectionView
        /// </summary>
        public ICollectionView? ItemsView => CollectionViewSource.GetDefaultView(UserList);

        /// <summary>
        /// Gets the list of <see cref="UserConfigurationItem"/>
        /// </summary>
        public ObservableCollection<UserConfigurationItem> UserList
        {
            // Creates an empty collection on demand if read before a model is set; InitUserList
            // later swaps the field for a collection built from the model.
            get { return _userConfigurationOptions ?? (_userConfigurationOptions = new ObservableCollection<UserConfigurationItem>()); }
        }

        /// <summary>
        /// Gets or sets the selected role from assigned roles (<see cref="AssignedRoles"/>)
        /// </summary>
        public UserRole SelectedRoleFromAssignedRoles
        {
            get => _selectedRoleFromAssignedRoles;
            set
            {
                // Clears the flag on the previous role before marking the new one, so at most one
                // assigned role carries IsSelected through this setter; RemoveRole depends on that
                // flag to find its target.
                if (_selectedRoleFromAssignedRoles != null)
                {
                    _selectedRoleFromAssignedRoles.IsSelected = false;
                }

                _selectedRoleFromAssignedRoles = value;

                if (_selectedRoleFromAssignedRoles != null)
                {
                    _selectedRoleFromAssignedRoles.IsSelected = true;
                }

                RaisePropertyChanged(nameof(SelectedRoleFromAssignedRoles));
            }
        }

        /// <summary>
        /// Gets or sets the current model
        /// </summary>
        public UserSettingsConfigModel? Model
        {
            get => _model;
            set
            {
                // Guards against a null model, which InitUserList would dereference.
                Assertion.NotNull(value, () => value);
                _model = value;

                // Every assignment rebuilds the list from the model, even if the same model is
                // assigned again.
                InitUserList();
            }
        }
        /// <summary>
        /// Gets or sets selected User
        /// </summary>
        public UserConfigurationItem? SelectedUser
        {
            // Reads through Model, so it fails before a model is set; writes go through
            // ChangeSelectedUser, which may select a different user than the one passed.
            get => Model.SelectedUser;
            set => ChangeSelectedUser(value);
        }

        /// <summary>
        /// Gets or sets LastName for User <see cref="UserConfigurationItem"/>
        /// </summary>
        public string LastName
        {
            get => SelectedUser?.LastName ?? string.Empty;
            set
            {
                if (SelectedUser is null)
                {
                    return;
                }

                // If the item raises PropertyChanged for this change,
                // OnSelectedUserPropertyChanged marks the content modified and revalidates.
                SelectedUser.LastName = value;
                RaisePropertyChanged(nameof(LastName));
            }
        }

        /// <summary>
        /// Gets or sets FirstName for User <see cref="UserConfigurationItem"/>
        /// </summary>
        public string FirstName
        {
            get => SelectedUser == null ? string.Empty : SelectedUser.FirstName;
            set
            {
                if (SelectedUser is null)
                    return;

                SelectedUser.FirstName = value;
                RaisePropertyChanged(nameof(FirstName));
            }
        }

        /// <summary>
        /// Gets or sets Degree for User <see cref="UserConfigurationItem"/>
        /// </summary>
        public string Degree
        {
            get => SelectedUser == null ? string.Empty : SelectedUser.Degree;
            set
            {
                if (SelectedUser is null)
                    return;

                SelectedUser.Degree = value;
                RaisePropertyChanged(nameof(Degree));
            }
        }

        /// <summary>
        /// Gets Fullname for User <see cref="UserConfigurationItem"/>
        /// </summary>
        public string FullName => SelectedUser?.FullName ?? string.Empty;

        /// <summary>
        /// gets or sets whether the toggle button "IsInactive" of the current user is true or not
        /// </summary>
        public bool IsInactiveUser
        {
            get => SelectedUser?.IsInactive ?? false;
            set
            {
                if (SelectedUser is null)
                    return;

                SelectedUser.IsInactive = value;

                // Turning a user inactive while only active users are shown switches the filter
                // off, so the edited user stays in the list instead of vanishing.
                if (ShowOnlyActiveUsers && value)
                {
                    ShowOnlyActiveUsers = false;
                }

                // Inactive users cannot be made default, so the toggle's availability is
                // recomputed after every change.
                SetIsDefaultOnAllStationsEnabled();

                RaisePropertyChanged(nameof(IsInactiveUser));
            }
        }

        /// <summary>
        /// Gets or sets whether the "DefaultOnAllStations" toggle of the current user is true or not
        /// </summary>
        public bool DefaultOnAllStations
        {
            get => SelectedUser?.IsDefault ?? false;
            set
            {
                if (SelectedUser is null)
                    return;

                SelectedUser.IsDefault = value;
                RaisePropertyChanged(nameof(DefaultOnAllStations));
            }
        }

        /// <summary>
        /// current user can be canceled
        /// </summary>
        public bool CanBeCanceled
        {
            get => _canBeCanceled;
            set
            {
                // Read by CanCancelAddUser to enable the cancel command.
                _canBeCanceled = value;
                RaisePropertyChanged(nameof(CanBeCanceled));
            }
        }

        /// <summary>
        /// gets or sets whether only <see cref="UserConfigurationItem"/> of active users should be shown in the ListView or not
        /// </summary>
        public bool ShowOnlyActiveUsers
        {
            get => _showOnlyActiveUsers;
            set
            {
                _showOnlyActiveUsers = value;

                // The filter is reapplied on every set, even when the value does not change.
                SetViewFilterToViewActiveUsers(_showOnlyActiveUsers);
                RaisePropertyChanged(nameof(ShowOnlyActiveUsers));
            }
        }


        /// <summary>
        /// Gets or sets the error message
        /// </summary>
        public string GlobalErrorString
        {
            get { return _globalErrorString; }
            set
            {
                _globalErrorString = value;
                // Any non-empty error disables the toggle; only string.Empty enables it again, so
                // a null message would also leave it disabled.
                IsShowActiveToggleEnabled = _globalErrorString == string.Empty;
                RaisePropertyChanged(nameof(GlobalErrorString));
            }
        }

        /// <summary>
        /// Gets or sets whether the toggle inside the view is enabled or not
        /// </summary>
        public bool IsShowActiveToggleEnabled
        {
            get => _isShowActiveToggleEnabled;
            set
            {
                // Skips the notification when the value is unchanged.
                if (_isShowActiveToggleEnabled == value)
                    return;

                _isShowActiveToggleEnabled = value;
                RaisePropertyChanged(nameof(IsShowActiveToggleEnabled));
            }
        }
        /// <summary>
        /// Gets or sets the informational message which is shown beside the local station settings if selected user is the site admin
        /// </summary>
        public string GlobalInfoString
        {
            get { return _globalInfoString; }
            set
            {
                _globalInfoString = value;
                RaisePropertyChanged(nameof(GlobalInfoString));
            }
        }

        /// <summary>
        /// Gets or sets whether there is possible to add users
        /// </summary>
        public bool IsEditEnabled
        {
            get { return _isEditEnabled; }
            private set
            {
                _isEditEnabled = value;
                RaisePropertyChanged(nameof(IsEditEnabled));
            }
        }

        /// <summary>
        /// Enables the default-on-all-stations toggle; its value is computed only by
        /// SetIsDefaultOnAllStationsEnabled.
        /// </summary>
        public bool IsDefaultOnAllStationsEnabled
        {
            get { return _isDefaultOnAllStationsEnabled; }
            private set
            {
                _isDefaultOnAllStationsEnabled = value;
                RaisePropertyChanged(nameof(IsDefaultOnAllStationsEnabled));
            }
        }

        /// <summary>
        /// Gets string Error <see cref="IDataErrorInfo.Error"/> 
        /// not use at the moment
        /// </summary>
        public string Error => error;

        /// <summary>
        /// Gets string indexer <see cref="IDataErrorInfo.this[string]"/>
        /// returns the error message for the given column or string.Empty for a valid entry
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public string this[string columnName] => Validate(columnName);

        #endregion
        #region Methods
        /// <summary>
        /// Enabled only for an active user with at least one assigned role: active with Admin gives
        /// true, active with no roles gives false, and any inactive user gives false. Expects a
        /// selected user.
        /// </summary>
        private void SetIsDefaultOnAllStationsEnabled()
        {
            if (SelectedUser.IsInactive)
                IsDefaultOnAllStationsEnabled = false;
            else
                IsDefaultOnAllStationsEnabled = AssignedRoles.Any();
        }

        private void InitUserList()
        {
            // The new collection is separate from the model's items, so AddUser and
            // RemoveSelectedUser update both explicitly.
            _userConfigurationOptions = new ObservableCollection<UserConfigurationItem>(Model.UserConfigurationOptions.UserConfigurationItems);
            // Editing starts disabled for an empty list; AddUser turns it on.
            IsEditEnabled = _userConfigurationOptions.Any();

            if (_listFirstLoaded)
            {
                _listFirstLoaded = false;

                // Selection still passes through ChangeSelectedUser, so if the first user is
                // inactive and the filter is on, the first active user is chosen instead.
                if (_userConfigurationOptions.Any())
                {
                    SelectedUser = _userConfigurationOptions.FirstOrDefault();
                }
                else if (SelectedUser?.OwsUser != null)
                {
                    // With no users, a selected user left on the model from before is detached
                    // from its user model.
                    SelectedUser.DetachUserModel();
                }
            }

            // Applies the current filter to the default view of the newly built collection.
            SetViewFilterToViewActiveUsers(ShowOnlyActiveUsers);
        }

        private void ChangeSelectedUser(UserConfigurationItem value)
        {
            // Unsubscribes from the previous user so its later changes no longer mark the content
            // modified.
            if (Model.SelectedUser != null)
            {
                Model.SelectedUser.PropertyChanged -= OnSelectedUserPropertyChanged;
            }

            // Example: with ShowOnlyActiveUsers on and an inactive value, the first active user in
            // UserList is selected, or null if there is none; with the filter off, an active
            // value, or null, the value is kept.
            Model.SelectedUser = !ShowOnlyActiveUsers || value?.IsInactive != true
                ? value
                : UserList.FirstOrDefault(user => !user.IsInactive);

            if (Model.SelectedUser != null)
            {
                // Reset before subscribing, so this change does not reach
                // OnSelectedUserPropertyChanged.
                Model.SelectedUser.IsNew = false;

                // Runs before a user model is attached; for a user without one, AssignedRoles
                // stays empty and all three roles become available.
                PrepareUserRolesForSelectedUser();

                // Later changes in this method, such as AllowOrDenyInactivationOfSelectedUser
                // resetting IsInactive, can reach the handler if the item raises PropertyChanged
                // for them.
                Model.SelectedUser.PropertyChanged += OnSelectedUserPropertyChanged;

                if (Model.SelectedUser.OwsUser == null)
                {
                    // Ensures OwsUser is set, because AllowOrDenyInactivationOfSelectedUser reads
                    // its roles.
                    Model.SelectedUser.AttachUserModel(_userManager.CreateUserModel());
                }

                AllowOrDenyInactivationOfSelectedUser(Model.SelectedUser);

                // was new selected?
                if (_newUser != Model.SelectedUser)
                {
                    CanBeCanceled = false;
                    _newUser = null;
                }

                SetIsDefaultOnAllStationsEnabled();
            }

            // Notifications are raised even for a null selection, so bound fields fall back to
            // empty strings and false.
            RaisePropertyChanged(nameof(SelectedUser));
            RaisePropertyChanged(nameof(LastName));
            RaisePropertyChanged(nameof(FirstName));
            RaisePropertyChanged(nameof(Degree));
            RaisePropertyChanged(nameof(IsInactiveUser));
            RaisePropertyChanged(nameof(DefaultOnAllStations));
        }

        private void PrepareUserRolesForSelectedUser()
        {
            // we do a empty list, to avoid duplicated roles
            AssignedRoles.Clear();

            // Assigned roles come from the user model's role list; without one the list stays
            // empty.
            var user = SelectedUser?.OwsUser;
            if (user != null)
            {
                foreach (var role in user.Roles)
                {
                    AssignedRoles.Add(new UserRole {RoleModel = role});
                }
            }

            AvailableRoles.Clear();

            // create a list of all roles which the user don't have
            var roles = new[] {RoleNames.Admin, RoleNames.CustomRole, RoleNames.GuestRole};
            // Only these three roles are offered; each one not already assigned goes to
            // AvailableRoles. Example: a user holding Admin leaves CustomRole and GuestRole
            // available.
            for (var i = 0; i < roles.Length; i++)
            {
                var userRole = new UserRole {RoleModel = roles[i]};

                // is the role already assigned to the selected user?
                if (AssignedRoles.Any(role => role.RoleModel == userRole.RoleModel))
                {
                    continue;
                }

                AvailableRoles.Add(userRole);
            }
        }

        private void OnSelectedUserPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Any property change on the selected user marks the content modified and requires a
            // restart.
            Model.Content.IsModified = true;
            ((IContent) Model.Content).IsRestartRequired = true;

            Model.Content.ValidationError = ValidateSelectedUser();

            // Whenever IsDefault changes, in either direction, SetToNotDefault is called on every
            // other user in the list.
            if (args.PropertyName.Equals(nameof(SelectedUser.IsDefault)))
            {
                var user = SelectedUser;
                foreach (var userConfigurationItem in UserList)
                {
                    if (userConfigurationItem == user)
                    {
                        continue;
                    }

                    userConfigurationItem.SetToNotDefault();
                }
            }

            // Makes WPF re-query command availability, since the change may affect CanAddUser and
            // the role commands.
            CommandManager.InvalidateRequerySuggested();
        }

        private void SetViewFilterToViewActiveUsers(bool enable)
        {
            // Does nothing before a model exists; InitUserList applies the current setting once
            // the list is built.
            if (Model == null)
            {
                return;
            }

            if (!enable)
            {
                ItemsView.Filter = null;
                ItemsView.Refresh();
                // ItemsView returns the default view of the current UserList, which may be a new
                // collection after InitUserList.
                RaisePropertyChanged(nameof(ItemsView));
                return;
            }

            ItemsView.Filter = (o) =>
            {
                // Hides anything that is not a user item, as well as inactive users.
                if (o is not UserConfigurationItem user)
                {
                    return false;
                }

                return !user.IsInactive;
            };

            ItemsView.Refresh();
            RaisePropertyChanged(nameof(ItemsView));
        }


        private bool CanRemoveUser()
        {
            // Returns false when the model's item list is null or empty; otherwise true only when
            // a user is selected.
            return Model.UserConfigurationOptions.UserConfigurationItems != null && Model.UserConfigurationOptions.UserConfigurationItems.Any()
                ? SelectedUser != null
                : false;
        }

        private void RemoveSelectedUser()
        {
            var user = SelectedUser;
            // Removes the user from both the bound list and the model, so they stay in step.
            _userConfigurationOptions.Remove(user);
            Model.RemoveUserConfigurationItem(user);

            if (_userConfigurationOptions.Count > 0)
            {
                // Selects the last remaining user, for example index 2 when three users remain;
                // ChangeSelectedUser may still substitute the first active one.
                SelectedUser = _userConfigurationOptions[_userConfigurationOptions.Count - 1];
            }
            else
            {
                SelectedUser = null;

                // No users remain, so the role lists are emptied and editing is disabled until
                // AddUser runs.
                AvailableRoles.Clear();
                AssignedRoles.Clear();

                IsEditEnabled = false;
            }

            _model.Content.IsModified = true;
            // Revalidates against the newly selected user, or clears the error when there is none.
            Model.Content.ValidationError = ValidateSelectedUser();

            CommandManager.InvalidateRequerySuggested();
        }

        private bool CanAddUser()
        {
            // Adding is blocked while the selected user fails validation; the call also updates
            // GlobalErrorString.
            return string.IsNullOrEmpty(ValidateSelectedUser());
        }

        private void AddUser()
        {
            var user = new UserConfigurationItem
            {
                IsNew = true,
            };

            // Attached before selection, so ChangeSelectedUser finds a user model and does not
            // create another.
            user.AttachUserModel(_userManager.CreateUserModel());

            // Set before SelectedUser so ChangeSelectedUser recognizes the new item and keeps the
            // cancel window open.
            _newUser = user;

            SelectedUser = user;

            // implicity we set the user at the very bottom of the list
            Model.AddUserConfigurationItem(SelectedUser);
            // The new user is added after it is selected, so the inactivation check during
            // selection runs on a list that does not yet contain it.
            _userConfigurationOptions.Add(SelectedUser);

            // Taken before the flag is forced to true, so cancelling can restore the earlier
            // state.
            _isModifiedBeforeAdd = _model.Content.IsModified;
            _model.Content.IsModified = true;
            // A new user with an empty last name fails validation here, which disables the
            // show-active toggle and AddUser until a name is entered.
            Model.Content.ValidationError = ValidateSelectedUser();

            IsEditEnabled = true;

            CanBeCanceled = true;

            CommandManager.InvalidateRequerySuggested();
        }

        private bool CanAddRole()
        {
            // Matches by RoleName, not by reference, and returns false if the chosen role is no
            // longer available.
            if (SelectedRoleFromAllRoles == null || AvailableRoles.Count == 0)
            {
                return false;
            }

            foreach (var role in AvailableRoles)
            {
                if (role.RoleName == SelectedRoleFromAllRoles.RoleName)
                {
                    return true;
                }
            }

            return false;
        }

        private void AddRole()
        {
            // Finds the instance held in AvailableRoles, so that same object moves between the
            // lists.
            UserRole role = null;
            foreach (var r in AvailableRoles)
            {
                if (r.RoleName == SelectedRoleFromAllRoles.RoleName)
                {
                    role = r;
                    break;
                }
            }

            // we dont like null references
            if (role == null)
            {
                return;
            }

            // select new role
            role.IsSelected = true;

            SelectedUser.AssignRole(role);

            AssignedRoles.Add(role);
            AvailableRoles.Remove(role);

            Model.Content.IsModified = true;
            ((IContent) Model.Content).IsRestartRequired = true;
            Model.Content.ValidationError = ValidateSelectedUser();

            // The first assigned role can enable the default toggle for an active user.
            SetIsDefaultOnAllStationsEnabled();
        }

        private bool CanAddAllRoles()
        {
            return AvailableRoles.IsNotNullOrEmpty();
        }

        private void AddAllRoles()
        {
            // AvailableRoles is cleared after the loop rather than inside it, because removing
            // items from an ObservableCollection while enumerating it throws.
            foreach (var role in AvailableRoles)
            {
                AssignedRoles.Add(role);
                SelectedUser.AssignRole(role);
            }

            AvailableRoles.Clear();
            Model.Content.IsModified = true;
            ((IContent) Model.Content).IsRestartRequired = true;
            Model.Content.ValidationError = ValidateSelectedUser();

            SetIsDefaultOnAllStationsEnabled();
        }

        private bool CanRemoveRole()
        {
            if (!AssignedRoles.Any() || SelectedRoleFromAssignedRoles == null)
            {
                return false;
            }

            // A default user cannot lose the Admin role.
            if (SelectedRoleFromAssignedRoles.RoleModel == RoleNames.Admin && SelectedUser.IsDefault)
            {
                return false;
            }

            return AssignedRoles.Any();
        }

        private void RemoveRole()
        {
            // Requires both a matching name and the IsSelected flag set by the
            // SelectedRoleFromAssignedRoles setter.
            var role = AssignedRoles.FirstOrDefault(r => r.RoleName == SelectedRoleFromAssignedRoles.RoleName && r.IsSelected);

            if (role == null)
            {
                return;
            }

            // deselect role
            role.IsSelected = false;

            // The role object moves back to AvailableRoles rather than being recreated.
            AssignedRoles.Remove(role);

            SelectedUser.RemoveRole(role);

            AvailableRoles.Add(role);

            Model.Content.IsModified = true;
            ((IContent) Model.Content).IsRestartRequired = true;
            Model.Content.ValidationError = ValidateSelectedUser();

            SetIsDefaultOnAllStationsEnabled();
        }

        private bool CanCancelAddUser()
        {
            return CanBeCanceled;
        }

        private void CancelAddUser()
        {
            // Removes whichever user is selected; this is the new user, because any other
            // selection would have closed the cancel window.
            RemoveSelectedUser();
            CanBeCanceled = false;
            _newUser = null;
            // Restores the flag that RemoveSelectedUser set to true; for example, content that was
            // unmodified before the add is unmodified again.
            this._model.Content.IsModified = _isModifiedBeforeAdd;
        }

        private bool CanRemoveAllRoles()
        {
            // we dont like users without any role
            if (!AssignedRoles.IsNotNullOrEmpty())
            {
                return false;
            }

            if (SelectedUser != null)
            {
                return !SelectedUser.IsDefault;
            }

            return true;
        }

        private void RemoveAllRoles()
        {
            // AssignedRoles is cleared after the loop, since changing it during enumeration would
            // throw.
            foreach (var role in AssignedRoles)
            {
                AvailableRoles.Add(role);
                SelectedUser.RemoveRole(role);
            }

            AssignedRoles.Clear();

            Model.Content.IsModified = true;
            ((IContent) Model.Content).IsRestartRequired = true;
            Model.Content.ValidationError = ValidateSelectedUser();

            SetIsDefaultOnAllStationsEnabled();
        }

        private void AllowOrDenyInactivationOfSelectedUser(UserConfigurationItem user)
        {
            // Inactivation is allowed by default; only administrators are checked further.
            user.AllowInactivation = true;

            // check if user is administrator
            if (!user.OwsUser.Roles.Contains(RoleNames.Admin))
            {
                return;
            }

            // With an empty list there are no other administrators to count, so inactivation stays
            // allowed.
            if (!UserList.Any())
            {
                return;
            }

            // Counts active administrators other than this user, identified by Guid. Example:
            // admins A (active) and B (inactive); selecting A gives 0, so A is locked.
            var adminsCounter = 0;
            // count the other active administrators
            foreach (var userConfigurationItem in UserList)
            {
                if (userConfigurationItem.OwsUser.Roles.Contains(RoleNames.Admin) && !userConfigurationItem.IsInactive &&
                    userConfigurationItem.OwsUser.Guid != user.OwsUser.Guid)
                {
                    adminsCounter += 1;
                }
            }

            // the only active administrator can't be inactivated
            if (adminsCounter == 0)
            {
                // The last active administrator is forced active and cannot be inactivated.
                user.IsInactive = false;
                user.AllowInactivation = false;
            }
        }


        /// <summary>
        /// validates the <see cref="SelectedUser"/>
        /// </summary>
        /// <returns>error message or string.empty</returns>
        private string ValidateSelectedUser()
        {
            // Checks run in order and the first failure wins: empty last name (only when a user
            // model exists), full name of 128 characters or more, then no assigned roles. Each
            // failure is also written to GlobalErrorString.
            if (SelectedUser?.OwsUser != null && string.IsNullOrWhiteSpace(LastName))
            {
                GlobalErrorString = Resources.Properties.Resources.EntryCanNotBeEmpty;
                return GlobalErrorString;
            }

            // A full name of 128 characters fails, while 127 passes; an empty selection gives an
            // empty FullName and passes.
            if (FullName.Length >= 128)
            {
                GlobalErrorString = Resources.Properties.Resources.FullnameTooLong;
                return GlobalErrorString;
            }

            if (SelectedUser?.OwsUser != null && AssignedRoles != null && AssignedRoles.Count == 0)
            {
                GlobalErrorString = Resources.Properties.Resources.NoAssignedRoles;
                return GlobalErrorString;
            }

            // Clearing the message also re-enables the show-active toggle.
            GlobalErrorString = string.Empty;
            return string.Empty;
        }

        private string Validate(string propertyName)
        {
            // Per-field check for IDataErrorInfo: only LastName is validated, and every other name
            // returns an empty string. Unlike ValidateSelectedUser, it leaves GlobalErrorString
            // unchanged.
            string result = string.Empty;
            if (propertyName.Equals(nameof(LastName)))
            {
                if (SelectedUser == null)
                {
                    return result;
                }

                if (string.IsNullOrWhiteSpace(LastName))
                {
                    result = Resources.Properties.Resources.EntryCanNotBeEmpty;
                    return result;
                }
            }

            return result;
        }
        #endregion
    }
}
