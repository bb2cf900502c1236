/*
 * Controls whether one settings category appears in a shell settings section. The constructor
 * stores the section and configuration and then calls Show. Show wraps the configuration in a new
 * WrappingSettingsContent and adds a category to the section, and Hide removes that category.
 * Visibility is derived from the held category still being present in the section. That makes Show
 * and Hide no-ops when the category is already in the requested state, including after something
 * else has removed it from the section.
 */
using System.Linq;
using VelnoLin.Shell.Contracts.Settings;
using Evvovik.Api.Common.V2.Settings;
using Evvovik.Sidexis.Business.Common.Contracts.Settings;

namespace Evvovik.Api.Common.V2.Internal.Settings
{
    internal class SettingsCategoryController : ISettingsCategoryController
    {
        private readonly ISection _section;
        private readonly SettingsCategoryConfiguration _categoryConfig;
        private readonly ISettingsExplorerController _settingsExplorerController;
        /// <summary>
        /// This is null until Show adds the category, and null again after Hide. A later Show
        /// builds a fresh content object and a fresh category instead of reusing the old ones.
        /// </summary>
        private ICategory _category;

        public SettingsCategoryController(ISettingsExplorerController settingsExplorerController, ISection section, SettingsCategoryConfiguration categoryConfig)
        {
            _section = section;
            _categoryConfig = categoryConfig;
            _settingsExplorerController = settingsExplorerController;

            // Explicitly call Show at construction, this makes the boilerplate code
            // in the module Initialize methods as compressed as possible
            Show();
        }

        #region Implementation of ISettingsCategoryController

        /// <inheritdoc />
        public bool IsVisible => _category != null && _section.Categories.Contains(_category);

        /// <inheritdoc />
        public void Hide()
        {
            if (!IsVisible)
            {
                return;
            }

            _section.RemoveCategory(_category);
            _category = null;
        }

        /// <inheritdoc />
        public void Show()
        {
            if (IsVisible)
            {
                return;
            }

            var wrappingSettingsContent = new WrappingSettingsContent(_settingsExplorerController, _categoryConfig);
            // The same content object is passed as either the station content or the global
            // content, depending on Scope. The other slot receives null, and for any other Scope
            // value both slots are null.
            _category = _section.AddCategory("TODO: key",
                                              _categoryConfig.DisplayName,
                                              _categoryConfig.OrderHint,
                                              _categoryConfig.Scope == SettingsScope.Station ? wrappingSettingsContent : null,
                                              _categoryConfig.Scope == SettingsScope.Global ? wrappingSettingsContent : null,
                                              null, // Roles not supported
                                              true);
        }

        #endregion
    }
}
