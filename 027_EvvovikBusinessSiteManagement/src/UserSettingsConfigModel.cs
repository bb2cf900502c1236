/*
 * Presents the visible users as editable items in a "UserCategory" settings category and writes
 * changes back through IUserManager and ISiteManager. The constructor registers the category and
 * loads at once, so UserConfigurationOptions exists before any add or remove. Loading builds one
 * item per visible user and marks the item whose user matches the site's default user GUID.
 * Removals are only queued and take effect at save time. Saving stores the default user in the
 * site configuration, then saves each listed user and deletes the queued ones. It then clears the
 * queue and publishes OwsUserListChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts.UserEvents;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Business.SiteManagement.Contracts;
using Evvovik.Presentation.SiteManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using VelnoLin.Tools.Context;
using Help = Evvovik.Sidexis.Business.Common.Contracts.Help.Help;
using VelnoLin.Resources.Properties;
using Evvovik.SiteManagement.Resources.Properties;

namespace Evvovik.Business.SiteManagement
{
    /// <summary>
    /// The implementation of the <see cref="IUserSettingsConfigModel"/> interface
    /// </summary>
    public class UserSettingsConfigModel : IUserSettingsConfigModel
    {
        #region members

        private readonly IUserManager _userManager;
        private readonly ISiteManager _siteManager;
        private readonly ILayoutManager _layoutManager;
        private readonly IOwsEventAggregator _eventAggregator;
        /// <summary>
        /// Cache for UserConfigView, filled on first access.
        /// </summary>
        private LayoutableView _userConfigView;
        /// <summary>
        /// Backing field for SelectedUser, replaced by an empty item when read while null.
        /// </summary>
        private UserConfigurationItem _selectedUser;
        private ISiteModel _siteModel;
        /// <summary>
        /// Users removed since the last load or save; they are deleted only when SaveConfiguration
        /// runs.
        /// </summary>
        private IList<UserConfigurationItem> _deletedUsers;

        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UserSettingsConfigModel"/> class.
        /// </summary>
        public UserSettingsConfigModel(ISection generalSection,ILayoutManager layoutManager, ISiteManager siteManager, IUserManager userManager, IOwsEventAggregator eventAggregator)
        {
            _layoutManager = layoutManager;
            _userManager = userManager;
            _siteManager = siteManager;
            // Created before LoadConfiguration runs below, because loading clears this list.
            _deletedUsers = new List<UserConfigurationItem>();
            _eventAggregator = eventAggregator;
            // The view factory builds a new view on every call, separate from the view cached in
            // UserConfigView.
            Content = new Content(CreateLayoutableView, (settings) => SaveConfiguration(), (settings) => LoadConfiguration());

            // Order hint 30 places User after Language (5) and Site (10) in the shared section.
            generalSection.AddCategory("UserCategory", Resources.User, 30, null, Content);

            // Loading here guarantees UserConfigurationOptions is set before any add, remove or
            // save call.
            LoadConfiguration();
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the UserConfiguration
        /// </summary>
        public UserConfiguration UserConfigurationOptions { get; private set; }

        /// <summary>
        /// The <see cref="UserConfigurationItem"/> of the selected visible user
        /// </summary>
        public UserConfigurationItem SelectedUser
        {
            // Never returns null: reading it while unset stores and returns a new empty item.
            get { return _selectedUser ?? (_selectedUser = new UserConfigurationItem()); }
            set { _selectedUser = value; }
        }

        #endregion

        #region ISystemSettingsModule

        /// <summary>
        /// The content used for the settings category
        /// </summary>
        public IContent Content { get; set; }

        /// <summary>
        /// The user configuration view
        /// </summary>
        public LayoutableView UserConfigView
        {
            get
            {
                if (_userConfigView == null)
                {
                    // Built once in the User context and reused on later reads.
                    _userConfigView = _layoutManager.CreateLayoutableView<IUserSettingsConfigView, IUserSettingsConfigViewModel, IUserSettingsConfigModel>(ContextCategory.User, this);
                    _userConfigView.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle);
                }

                return _userConfigView;
            }
        }

        /// <summary>
        /// Adds a new user configuration item to the collection
        /// </summary>
        /// <param name="item">item to add</param>
        public void AddUserConfigurationItem(UserConfigurationItem item)
        {
            // The item is persisted on the next SaveConfiguration, which calls Save for every
            // listed user.
            UserConfigurationOptions.UserConfigurationItems.Add(item);
        }

        /// <summary>
        /// Removes the specified item from the collection.
        /// </summary>
        /// <param name="item">item to remove</param>
        public void RemoveUserConfigurationItem(UserConfigurationItem item)
        {
            UserConfigurationOptions.UserConfigurationItems.Remove(item);
            // The item is queued even when it was not in the list, so it is still deleted at the
            // next save.
            _deletedUsers.Add(item);
        }

        /// <summary>
        /// Saves the configuration. 
        /// </summary>
        public void SaveConfiguration()
        {
            foreach (var userConfiguration in UserConfigurationOptions.UserConfigurationItems)
            {
                // Each default item reloads and rewrites the site configuration; if two items are
                // marked default, the last one in the list ends up stored.
                if (userConfiguration.IsDefault)
                {
                    _siteModel = _siteManager.LoadConfiguration();
                    _siteModel.DefaultUserGuid = userConfiguration.OwsUser.Guid;

                    // A failed site save is reported to the user, and the loop still goes on to
                    // save this user and the remaining ones.
                    try
                    {
                        _siteManager.SaveConfiguration(_siteModel, null);
                    }
                    catch (Exception ex)
                    {
                        var confirmMessage = new ConfirmMessage(string.Format(BasicResources.SaveErrorMessage, ex.InnerException != null ? ex.InnerException.Message : ex.Message));
                        _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(confirmMessage);
                    }
                }

                // Trimming happens on the model before saving, so names with only leading or
                // trailing spaces are stored without them; a null part stays null.
                TrimPartsOfName(userConfiguration.OwsUser);
                // Exceptions from saving a user are not caught here and stop the rest of the save,
                // including the queued deletions.
                _userManager.Save(userConfiguration.OwsUser);
            }

            foreach (var user in _deletedUsers)
            {
                // Deletions run only after every listed user has been saved.
                _userManager.Delete(user.OwsUser);
            }

            // Clearing prevents the same users from being deleted again on a later save.
            _deletedUsers.Clear();

            // The event is published with a null payload; it only signals that the user list may
            // have changed.
            _eventAggregator.GetEvent<OwsUserListChanged>().Publish(null);
        }

        /// <summary>
        /// Loads the configuration.
        /// </summary>
        public void LoadConfiguration()
        {
            // A fresh container replaces the old one, so items added or edited since the last save
            // are dropped.
            UserConfigurationOptions = new UserConfiguration();
            _deletedUsers.Clear();
            _siteModel = _siteManager.LoadConfiguration();

            foreach (var user in _userManager.GetAllVisibleUsers())
            {
                var item = new UserConfigurationItem();
                item.AttachUserModel(user);
                // An unset or empty default GUID marks no item, so when DefaultUserGuid is
                // Guid.Empty no user appears as default.
                if (_siteModel.DefaultUserGuid != null && _siteModel.DefaultUserGuid != Guid.Empty && _siteModel.DefaultUserGuid == user.Guid)
                {
                    item.IsDefault = true;
                }
                UserConfigurationOptions.UserConfigurationItems.Add(item);
            }

        }

        private object CreateLayoutableView()
        {
            // A new view on each call, unlike the cached UserConfigView.
            var view =_layoutManager.CreateLayoutableView<IUserSettingsConfigView, IUserSettingsConfigViewModel, IUserSettingsConfigModel>(ContextCategory.User, this);
            view.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle);
            
            return view.View;
        }

        #endregion //ISystemSettingsModule
        #region helpers

        private void TrimPartsOfName(IUserModel userModel)
        {
            // Each name part is trimmed in place, so "  Smith " is stored as "Smith".
            userModel.Degree = userModel.Degree?.Trim();
            userModel.FirstName = userModel.FirstName?.Trim();
            userModel.LastName = userModel.LastName?.Trim();
        }

        #endregion
    }
}
