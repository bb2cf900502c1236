/*
 * Registers settings sections and categories with the shell settings manager. A section is created
 * from its configuration, with DisplayName supplied for both name arguments. A category is
 * attached by looking up its section by key and building a SettingsCategoryController, which makes
 * the category visible as soon as it is constructed.
 */
using System;
using  VelnoLin.Shell.Contracts.Settings;
using Evvovik.Api.Common.V2.Settings;
using Evvovik.Sidexis.Business.Common.Contracts.Settings;

namespace Evvovik.Api.Common.V2.Internal.Settings
{
    internal class SettingsRegistrar : ISettingsRegistrar
    {
        private readonly ISettingsManager _settingsManager;
        private readonly ISettingsExplorerController _settingsExplorerController;

        public SettingsRegistrar(ISettingsManager settingsManager, ISettingsExplorerController settingsExplorerController)
        {
            _settingsManager = settingsManager;
            _settingsExplorerController = settingsExplorerController;
        }

        /// <inheritdoc />
        public void Register(SettingsSectionConfiguration settingsSectionConfiguration)
        {
            // IconResourceKey must be an absolute URI string. The single-argument Uri constructor
            // throws UriFormatException for a relative or malformed value.
            _settingsManager.CreateSection(settingsSectionConfiguration.Key,
                                                settingsSectionConfiguration.DisplayName,
                                                settingsSectionConfiguration.DisplayName,
                                                new Uri(settingsSectionConfiguration.IconResourceKey),
                                                settingsSectionConfiguration.OrderHint);
        }

        /// <inheritdoc />
        public ISettingsCategoryController Register(string sectionKey, SettingsCategoryConfiguration categoryConfig)
        {
            var section = _settingsManager.GetSection(sectionKey);
            // The returned controller is the caller's handle for hiding the category or showing it
            // again later.
            return new SettingsCategoryController(_settingsExplorerController, section, categoryConfig);
        }
    }
}
