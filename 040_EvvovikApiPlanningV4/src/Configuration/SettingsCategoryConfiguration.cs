using System;
using System.Windows;

namespace Evvovik.Api.Planning.V4.Configuration
{
    /// <summary>
    /// A category of an extension's settings section: its view, and what happens when the settings dialog loads or
    /// saves the view's values.
    /// </summary>
    public sealed class SettingsCategoryConfiguration
    {
        private readonly Action<UIElement> _onSettingsLoaded;
        private readonly Action<UIElement> _getSettingsForStorage;

        /// <param name="settingsKey">The unique key of the category.</param>
        /// <param name="displayName">The title of the category.</param>
        /// <param name="orderHint">The position of the category in its section.</param>
        /// <param name="scope">Whether the settings belong to the station or to the user.</param>
        /// <param name="viewFactory">Makes the category's view; the view reports its state through the host.</param>
        /// <param name="onSettingsLoaded">Fills the view with the stored settings.</param>
        /// <param name="getSettingsForStorage">Stores the view's settings.</param>
        public SettingsCategoryConfiguration(string settingsKey, string displayName, int orderHint, SettingsScope scope,
            Func<ISettingsHostStub, UIElement> viewFactory, Action<UIElement> onSettingsLoaded, Action<UIElement> getSettingsForStorage)
        {
            SettingsKey = settingsKey;
            DisplayName = displayName;
            OrderHint = orderHint;
            Scope = scope;
            ViewFactory = viewFactory ?? throw new ArgumentNullException(nameof(viewFactory));
            _onSettingsLoaded = onSettingsLoaded;
            _getSettingsForStorage = getSettingsForStorage;
        }

        public string SettingsKey { get; }

        public string DisplayName { get; }

        public int OrderHint { get; }

        public SettingsScope Scope { get; }

        public Func<ISettingsHostStub, UIElement> ViewFactory { get; }

        /// <summary>
        /// Called when the settings dialog resets the category: the view shows the stored settings again.
        /// </summary>
        public void OnSettingsLoaded(UIElement view) => _onSettingsLoaded?.Invoke(view);

        /// <summary>
        /// Called when the settings dialog saves: the view's settings are stored.
        /// </summary>
        public void GetSettingsForStorage(UIElement view) => _getSettingsForStorage?.Invoke(view);
    }
}
