namespace Evvovik.Api.Common.V2.Settings
{
    /// <summary>
    /// Represents the controller for a settings category.
    /// </summary>
    public interface ISettingsCategoryController
    {
        /// <summary>
        /// Sets the visibility of the pane to false.
        /// </summary>
        void Hide();

        /// <summary>
        /// Sets the visibility of the pane to true.
        /// </summary>
        void Show();

        /// <summary>
        /// Retrieves if the pane is visible or not.
        /// </summary>
        bool IsVisible { get; }
    }

    /// <summary>
    /// Provides functionality for share settings persisted to the database.
    /// </summary>
    public interface ISettingsGateway
    {
        /// <summary>
        /// Tries to retrieve previously shared settings from the database.
        /// If the settings are not found, null is returned instead.
        /// Please note: The data is returned cloned, that means the caller may change them independent of the store.
        /// </summary>
        /// <typeparam name="T">The type of the stored settings</typeparam>
        /// <param name="key">The shared key.</param>
        /// <param name="scope">The <see cref="SettingsScope"/></param>
        /// <returns>A clone of the retrieved settings or null.</returns>
        T TryLoad<T>(string key, SettingsScope scope);
        
        /// <summary>
        /// Saves settings to the database.
        /// </summary>
        /// <typeparam name="T">The type of the settings.</typeparam>
        /// <param name="key">The key to use for sharing.</param>
        /// <param name="value">The settings to share.</param>
        /// <param name="scope">The <see cref="SettingsScope"/></param>
        /// <remarks>
        /// To store values for dynamically added sections/categories, please store the contents of the section directly (not the section itself).
        /// </remarks>
        void Save<T>(string key, T value, SettingsScope scope);
    }

    /// <summary>
    /// Provides registration of sections for the settings dialog.
    /// </summary>
    public interface ISettingsRegistrar
    {
        /// <summary>
        /// Registers a settings section to the Sidexis application.
        /// Will throw in all other situations.
        /// </summary>
        /// <param name="settingsSectionConfiguration">The section to register.</param>
        /// <exception cref="PluginErrorException">if calling this method at an unexpected system time.</exception>
        void Register(SettingsSectionConfiguration settingsSectionConfiguration);


        /// <summary>
        /// Dynamically adds a category to a section.
        /// </summary>
        /// <param name="sectionKey">The key of the section to add the category to.</param>
        /// <param name="categoryConfig">The category configuration.</param>
        /// <returns>The <see cref="ISettingsCategoryController"/> controller for further dynamic use.</returns>
        /// <exception cref="PluginErrorException">if the passed key is not registered.</exception>
        ISettingsCategoryController Register(string sectionKey, SettingsCategoryConfiguration categoryConfig);
    }

    /// <summary>
    /// <see cref="SettingsScope"/>
    /// </summary>
    public enum SettingsScope
    {
        /// <summary>
        /// These members have no explicit values, so Global is 0 and is the default. Inserting a
        /// member before Station would change its number, which matters for any settings already
        /// saved under a scope.
        /// </summary>
        Global,
        Station
    }
}
