using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;

namespace Evvovik.Business.SiteManagement.Contracts
{
    /// <summary>
    /// The model of the user settings page: the visible users and the default user.
    /// </summary>
    public interface IUserSettingsConfigModel
    {
        /// <summary>
        /// The content used for the settings category.
        /// </summary>
        IContent Content { get; set; }

        /// <summary>
        /// Gets the user configuration being edited.
        /// </summary>
        UserConfiguration UserConfigurationOptions { get; }

        /// <summary>
        /// Gets or sets the item of the selected user.
        /// </summary>
        UserConfigurationItem SelectedUser { get; set; }

        /// <summary>
        /// Gets the user configuration view.
        /// </summary>
        LayoutableView UserConfigView { get; }

        /// <summary>
        /// Adds a new user configuration item.
        /// </summary>
        void AddUserConfigurationItem(UserConfigurationItem item);

        /// <summary>
        /// Removes an item; the user is deleted when the configuration is saved.
        /// </summary>
        void RemoveUserConfigurationItem(UserConfigurationItem item);

        /// <summary>
        /// Saves the users and the default user.
        /// </summary>
        void SaveConfiguration();

        /// <summary>
        /// Loads the visible users.
        /// </summary>
        void LoadConfiguration();
    }
}
