/*
 * Backs a user settings page and keeps the list of users being edited on it. The constructor
 * registers a settings category whose content builds the view on demand and routes save and undo
 * to SaveConfiguration and LoadConfiguration. LoadConfiguration rebuilds the list from the visible
 * users and marks the one that matches the site's stored default user. AddUserConfigurationItem
 * and RemoveUserConfigurationItem change only that list, and removals wait in a deletion queue.
 * SaveConfiguration stores the default user in the site configuration, saves each listed user,
 * deletes the queued ones, then announces the change through a notification and an event.
 */
using Evvovik.SiteManagement.Resources.Properties;
using Evvovik.SiteManagement.Resources.Services;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts.Events;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools.Extensions.Events.Contracts;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using device = Evvovik.SiteManagement.Resources.Properties.Resources;
using basic = VelnoLin.Resources.Properties.BasicResources;
using VelnoLin.Data.Notifications.Dto.V1.User;
using Evvovik.Business.SiteManagement.Contracts;


namespace Evvovik.SiteManagement
{
    public class UserSettingsConfigModel
    {
        #region fields

        private readonly IUserManager _userManager;
        private readonly ISiteManager _siteManager;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly INotificationSendingManager _notificationSendingManager;

        private ISiteModel _siteModel;
        /// <summary>
        /// Users removed since the last load or save. They are deleted from storage only on save,
        /// so reloading before a save brings them back.
        /// </summary>
        private IList<UserConfigurationItem> _deletedUsers;
        private UserConfiguration _userConfigurationOptions;
        private UserConfigurationItem _selectedUser;
        private IContent _content;
        #endregion

        #region Constructor

        public UserSettingsConfigModel(ISection generalSection, ISiteManager siteManager, IUserManager userManager,
            IOwsEventAggregator eventAggregator, INotificationSendingManager notificationSendingManager)
        {
            _siteManager = siteManager;
            _userManager = userManager;
            _eventAggregator = eventAggregator;
            _notificationSendingManager = notificationSendingManager;
            _deletedUsers = new List<UserConfigurationItem>();

            // Save writes the users; undo reloads them from storage.
            Content = new VelnoLin.Shell.Settings.Content(Creator, settings => SaveConfiguration(), settings => LoadConfiguration(), null);
            generalSection.AddCategory("UserCategory", device.User, 30, null, Content, null, false);

            // The users are loaded now, so the list is filled before the page is first shown.
            LoadConfiguration();
        }

        #endregion

        #region Properties

        public UserConfiguration UserConfigurationOptions
        {
            get => _userConfigurationOptions;
            private set => _userConfigurationOptions = value;
        }

        public UserConfigurationItem SelectedUser
        {
            get => _selectedUser;
            set => _selectedUser = value;

        }

        public IContent Content
        {
            get => _content;
            set => _content = value;
        }

        #endregion

        #region Methods

        public void AddUserConfigurationItem(UserConfigurationItem item)
        {
            // This changes only the in-memory list; nothing is written until SaveConfiguration
            // runs.
            UserConfigurationOptions.UserConfigurationItems.Add(item);
        }

        public void RemoveUserConfigurationItem(UserConfigurationItem item)
        {
            UserConfigurationOptions.UserConfigurationItems.Remove(item);
            // The item is queued for deletion whether or not Remove found it in the list.
            _deletedUsers.Add(item);
        }

        private void SaveConfiguration()
        {
            // Saves and deletes run inside a type scope that names UserListChangedNotification.
            // The one explicit notification is published only after this scope has closed.
            using (var typeScope =
                new VelnoLin.Services.Notifications.Contract.NotificationScope(
                    NotificationScopeSelection.TypeScope, new[] { typeof(UserListChangedNotification) }))
            {
                foreach (var userConfigurationItem in UserConfigurationOptions.UserConfigurationItems)
                {
                    if (userConfigurationItem.IsDefault)
                    {
                        // The site configuration is reloaded and saved for each item flagged as
                        // default. If two items are flagged, the later one's Guid is the one left
                        // stored.
                        _siteModel = _siteManager.LoadConfiguration();
                        _siteModel.DefaultUserGuid = userConfigurationItem.OwsUser.Guid;
                        try
                        {
                            _siteManager.SaveConfiguration(_siteModel);
                        }
                        catch (Exception ex)
                        {
                            // A failed site save becomes a confirm message using the inner
                            // exception's text when there is one, such as a wrapper around a
                            // database error. The loop then goes on and this user is still saved.
                            var message = new ConfirmMessage(string.Format(basic.SaveErrorMessage, ex.InnerException != null ? ex.InnerException.Message : ex.Message));
                            _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(message);
                        }
                    }
                    // Trim is skipped when Degree, FirstName or LastName is null.
                    userConfigurationItem.OwsUser.Degree = userConfigurationItem.OwsUser.Degree?.Trim();
                    userConfigurationItem.OwsUser.FirstName = userConfigurationItem.OwsUser.FirstName?.Trim();
                    userConfigurationItem.OwsUser.LastName = userConfigurationItem.OwsUser.LastName?.Trim();
                    _userManager.Save(userConfigurationItem.OwsUser);
                }
                // Deletions run only after every remaining user has been saved.
                foreach (var deletedUser in _deletedUsers)
                {
                    _userManager.Delete(deletedUser.OwsUser);
                }
                // The queue is cleared so that a second save does not try to delete the same users
                // again.
                _deletedUsers.Clear();
            }

            using (var globalScope =
                new VelnoLin.Services.Notifications.Contract.NotificationScope(
                    NotificationScopeSelection.GlobalScope, Array.Empty<Type>()))
            {
                this._notificationSendingManager.PublishNotification(new PublishUseCaseNotificationRequest(new UserListChangedNotification())); 
            }

            // Listeners on the event aggregator get a UserListChangedEvent after both scopes have
            // closed.
            _eventAggregator.GetEvent<UserListChangedEvent>().Publish(new UserListChangedEventArgs());
        }

        private object Creator()
        {
            // Each call builds a new view and view model whose Model points back here, so every
            // view edits this same list.
            return new UserSettingsConfigView(new UserSettingsConfigViewModel(_userManager) { Model = this });
        }

        private void LoadConfiguration()
        {
            // A new UserConfiguration replaces the old one, so unsaved additions are dropped.
            // Clearing the queue below also drops unsaved removals.
            UserConfigurationOptions = new UserConfiguration();
            _deletedUsers.Clear();
            _siteModel = _siteManager.LoadConfiguration();
            foreach (var user in _userManager.GetAllVisibleUsers())
            {
                var ownsUser = new UserConfigurationItem();
                ownsUser.AttachUserModel(user);
                // The default flag needs a stored Guid that is set, not Guid.Empty, and equal to
                // the user's Guid. With a null or empty stored value, no item is marked as
                // default.
                if (_siteModel.DefaultUserGuid.HasValue && _siteModel.DefaultUserGuid != Guid.Empty && _siteModel.DefaultUserGuid == user.Guid)
                    ownsUser.IsDefault = true;
                UserConfigurationOptions.UserConfigurationItems.Add(ownsUser);
            }
        }
        #endregion
    }
}
